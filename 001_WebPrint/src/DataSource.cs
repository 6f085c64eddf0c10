/*
 * Loads one queued print job from the server. The XML reply is read as a table whose single row
 * carries the template name, the Base64-encoded template and the Base64-encoded data sources.
 */
namespace WebPrint
{
    using System.Data;
    using WebPrintOCX;

    /// <summary>
    /// 队列模式的打印任务：模板与数据
    /// </summary>
    public class DataSource
    {
        public string tplName = "";
        public string tplStream = "";
        public DataSet data = new DataSet();

        public DataSource(string baseUrl, string queue)
        {
            string answer = WebService.PostWebRequest(baseUrl + "api/system/fastreports/data/queue/" + queue + ".xml", "");
            DataTable table = Tools.XmlStringToDataTable(answer);
            // Any other row count leaves the empty defaults in place.
            if (table.Rows.Count == 1)
            {
                tplName = (string)table.Rows[0]["Name"];
                tplStream = Tools.Base64Decode((string)table.Rows[0]["Data"]);
                data = Tools.XmlStringToDataSet(Tools.Base64Decode((string)table.Rows[0]["Sources"]));
            }
        }
    }
}
