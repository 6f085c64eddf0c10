/*
 * Starts the desktop app from a webprint link. The link is parsed into Protocol's static fields
 * and copied into WebService's shared settings, and its action picks which form to run. An unknown
 * action shows a message, and the process then ends without a window.
 */
namespace WebPrint
{
    using System;
    using System.Windows.Forms;
    using WebPrint.Res;
    using WebPrintOCX;

    public static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // With no argument, the empty link yields an empty action, so the error box appears.
            Form form = Open(args.Length > 0 ? args[0] : "");
            if (form != null)
            {
                Application.Run(form);
            }
        }

        /// <summary>
        /// 读取 webprint 链接，返回该操作的窗口
        /// </summary>
        public static Form Open(string link)
        {
            Protocol.Read(link);
            WebService.BaseURL = Protocol.BaseUrl;
            WebService.Cookies = Protocol.Cookie;
            WebService.Platform = Protocol.Platform;

            switch (Protocol.Action)
            {
                case "design":
                    return new DesignerForm();
                case "print":
                    return new PrintForm();
                case "view":
                    return new ViewerForm();
                case "report":
                    return new ReportForm();
            }
            MessageBox.Show("无效的请求：" + link);
            return null;
        }
    }
}
