/*
 * Drives ReportAPI from the command line in place of a web page. Design, preview and print go
 * through Run. Export fetches the data sources from the server itself and writes the Base64 result
 * of Export to a PDF file.
 */
using System;
using System.IO;

namespace WebPrintOCX.Example
{
    /// <summary>
    /// 网页脚本调用控件的示例（没有浏览器时代替网页）：
    ///   WebPrintOCX.Example.exe design|preview|print ID TYPE BASEURL [QUERY] [PRINTCALLURL]
    ///   WebPrintOCX.Example.exe export ID TYPE BASEURL QUERY OUT.pdf
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The verb's position in this array is the mode passed to Run: 0 design, 1 preview, 2
            // print, 3 export. Fewer than four arguments also gives -1.
            int type = args.Length < 4 ? -1 : Array.IndexOf(new string[] { "design", "preview", "print", "export" }, args[0]);
            if (type < 0 || (type == 3 && args.Length < 6))
            {
                Console.Error.WriteLine("用法: design|preview|print ID TYPE BASEURL [QUERY] [PRINTCALLURL] 或 export ID TYPE BASEURL QUERY OUT.pdf");
                return;
            }
            string query = args.Length > 4 ? args[4] : "";
            using (ReportAPI api = new ReportAPI())
            {
                if (type == 3)
                {
                    // 导出的数据由网页提供，这里按查询条件从服务器取
                    WebService.BaseURL = args[3];
                    string sources = WebService.GetSources(args[2], query).Data.GetXml();
                    File.WriteAllBytes(args[5], Convert.FromBase64String(api.Export(args[1], args[2], sources, "pdf")));
                }
                else
                {
                    api.Run(type, args[1], args[2], query, args[3], "", "", args.Length > 5 ? args[5] : "");
                }
            }
        }
    }
}
