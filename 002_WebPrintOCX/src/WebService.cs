/*
 * Sends every request to the report server as an HTTP POST through PostWebRequest. The methods
 * build paths under BaseURL and parse the XML replies into DataTables, report templates or source
 * packages. The static fields BaseURL, Cookies, Platform and CallURL are shared state that must be
 * assigned before any call, because each request reads them. Network failures are caught in
 * PostWebRequest, shown to the user and turned into an empty reply, so callers see "not found" or
 * "failed" results rather than exceptions.
 */
using System;
using System.Text;
using System.Net;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace WebPrintOCX
{
    /// <summary>
    /// 系统Web服务联系类。
    /// </summary>
    public class WebService
    {
        public const string VERSION = "1.3(2014-09-30)";
        /// <summary>
        /// URLs are formed by appending "api/system/..." directly, so this value needs a trailing
        /// slash for the paths to come out right.
        /// </summary>
        public static string BaseURL;
        public static string Cookies;
        /// <summary>
        /// When non-empty, every request carries a PLATFORM header, and the no-count header becomes
        /// possible.
        /// </summary>
        public static string Platform;
        /// <summary>
        /// Target of PrintedCall; leaving it null or empty turns that call into a no-op that
        /// returns false.
        /// </summary>
        public static string CallURL;

        /// <summary>
        /// An Id of "0" marks "no template". Stream holds the decoded template text, not raw
        /// Base64.
        /// </summary>
        public struct ReportTemplate
        {
            public string Id;
            public string Name;
            public string Stream;
            public string Type;
        }

        /// <summary>
        /// 获取单个报表模板。
        /// </summary>
        /// <param name="id">报表模板的标识</param>
        /// <returns>结构ReportTemplate，Id=0时无报表</returns>
        public static ReportTemplate GetReportById(string id)
        {
            string answer = WebService.PostWebRequest(WebService.BaseURL + "api/system/fastreports/data/tpl/" + id + ".xml", "");
            DataTable table = Tools.XmlStringToDataTable(answer);
            ReportTemplate result;
            // Exactly one row counts as found; zero rows or several rows both produce the empty
            // placeholder with Id "0".
            if (table.Rows.Count == 1)
            {
                result.Id = (string)table.Rows[0]["Id"];
                result.Name = (string)table.Rows[0]["Name"];
                result.Stream = Tools.Base64Decode((string)table.Rows[0]["Data"]);
                result.Type = (string)table.Rows[0]["Type"];
            }
            else
            {
                result.Id = "0";
                result.Name = "";
                result.Stream = "";
                result.Type = "";
            }

            return result;
        }

        /// <summary>
        /// 读取指定类型的第一个报表模板。
        /// </summary>
        /// <param name="type">类型标识</param>
        /// <returns>结构ReportTemplate，Id=0时无报表</returns>
        public static ReportTemplate GetOneReportByType(string type)
        {
            // Follows the same one-row rule as GetReportById, but the template is chosen by type
            // in the URL instead of by id.
            string answer = WebService.PostWebRequest(WebService.BaseURL + "api/system/fastreports/data/" + type + "/tpl.xml", "");
            DataTable table = Tools.XmlStringToDataTable(answer);
            ReportTemplate result;
            if (table.Rows.Count == 1)
            {
                result.Id = (string)table.Rows[0]["Id"];
                result.Name = (string)table.Rows[0]["Name"];
                result.Stream = Tools.Base64Decode((string)table.Rows[0]["Data"]);
                result.Type = (string)table.Rows[0]["Type"];
            }
            else
            {
                result.Id = "0";
                result.Name = "";
                result.Stream = "";
                result.Type = "";
            }

            return result;
        }

        /// <summary>
        /// 获取指定数据类型的所有报表，排出指定报表模板。
        /// </summary>
        /// <param name="type">数据类型标识</param>
        /// <param name="id">指定报表模板</param>
        /// <returns>返回报表记录集字段包括[Id, Name]</returns>
        public static DataTable GetReportsOfSameTypeByTpl(string type, string id)
        {
            string answer = WebService.PostWebRequest(WebService.BaseURL + "api/system/fastreports/data/"
                + type + "/tpl/not/" + id + ".xml", "");
            // No row check here, so callers get every row returned, possibly none.
            return Tools.XmlStringToDataTable(answer);
        }

        /// <summary>
        /// 保存报表模板
        /// </summary>
        /// <param name="tpl">ReportTemplate</param>
        /// <returns>成功返回true</returns>
        public static bool SaveTpl(ReportTemplate tpl)
        {
            // The path segment is "id|type|name" with only the name escaped; for example Id "5",
            // Type "A", Name "My Rpt" gives ".../save/5|A|My%20Rpt". The body is the template text
            // Base64-encoded.
            string answer = WebService.PostWebRequest(WebService.BaseURL
                            + "api/system/fastreports/data/tpl/save/" + tpl.Id + "|"
                            + tpl.Type + "|" + Uri.EscapeDataString(tpl.Name),
                            Tools.Base64Encode(tpl.Stream));
            // Success only when the whole reply is exactly "1"; an empty reply from a caught error
            // counts as failure.
            return (answer == "1");
        }

        /// <summary>
        /// 报表打印成功，记录打印
        /// </summary>
        /// <returns>成功返回true</returns>
        public static bool PrintedCall()
        {
            if (WebService.CallURL != null && WebService.CallURL.Length > 0)
            {
                string answer = WebService.PostWebRequest(WebService.CallURL, "");
                return (answer == "1");
            }

            return false;
        }

        /// <summary>
        /// 获取指定报表的数据源
        /// </summary>
        /// <param name="type">报表类型标识</param>
        /// <param name="queryString">查询过滤条件</param>
        /// <param name="count">使用计算总数</param>
        /// <returns>SourcePackage</returns>
        public static SourcePackage GetSources(string type, string queryString, bool count = false)
        {
            string url = WebService.BaseURL + "api/system/fastreports/data/" + type + "/sources.xml";
            // The filter string is sent as the POST body, and count decides whether the no-count
            // header is added.
            string answer = WebService.PostWebRequest(url, queryString, count);
            DataTable table = Tools.XmlStringToDataTable(answer);
            SourcePackage result;
            if (table.Rows.Count == 1)
            {
                DataRow row = table.Rows[0];
                string data = (string)row["Data"];
                DataSet dataset = Tools.XmlStringToDataSet(Tools.Base64Decode(data));
                string page = (string)row["Page"];
                string pageSize = (string)row["pageSize"];
                string total = (string)row["Total"];
                string totalPage = (string)row["TotalPage"];
                string sorts = (string)row["Sorts"];
                DataTable sortsTable = Tools.XmlStringToDataTable(Tools.Base64Decode(sorts));
                // Page and total values arrive as text; non-numeric text makes Convert.ToInt32
                // throw, and nothing here catches it.
                result = new SourcePackage(dataset, Convert.ToInt32(page), Convert.ToInt32(pageSize), Convert.ToInt32(total), Convert.ToInt32(totalPage), sortsTable);
            }
            else
            {
                result = new SourcePackage();
            }
            return result;
        }

        /// <summary>
        /// 获取搜索元素
        /// </summary>
        /// <param name="type">类型标识</param>
        /// <returns>DataTable</returns>
        public static DataTable GetSearchElements(string type)
        {
            string url = WebService.BaseURL + "api/system/fastreports/data/search/element/" + type + ".xml";
            string answer = WebService.PostWebRequest(url, "");
            return Tools.XmlStringToDataTable(answer);
        }

        /// <summary>
        ///  Post数据接口的代码  
        /// </summary>
        /// <param name="postUrl">接口地址</param>
        /// <param name="paramData">Post数据</param>
        /// <returns>返回字符串</returns>
        public static string PostWebRequest(string postUrl, string paramData, bool count=false)
        {
            // Starting empty means any caught failure returns "", which callers then treat as no
            // data.
            string result = string.Empty;
            try
            {
                // ContentLength must use the UTF-8 byte count, not the character count; for
                // example one Chinese character takes 3 bytes.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(paramData);
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(new Uri(postUrl));
                // Sends the body at once instead of first waiting for a "100 Continue" reply from
                // the server.
                webReq.ServicePoint.Expect100Continue = false;
                webReq.Method = "POST";
                webReq.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                webReq.Accept = "application/json, text/javascript, */*; q=0.01";
                webReq.Headers.Add("Cookie", WebService.Cookies);
                if (WebService.Platform != null && WebService.Platform.Length > 0)
                {
                  webReq.Headers.Add("PLATFORM", WebService.Platform);
                  // FastReportNoCount is sent only when Platform is set and count is false;
                  // without Platform it never goes out, whatever count says.
                  if (!count)
                      webReq.Headers.Add("FastReportNoCount","Y");
                }
                webReq.ContentLength = bytes.Length;  
                // The body has to be written and its stream closed before GetResponse, because
                // that call sends the request.
                Stream reqStream = webReq.GetRequestStream();
                reqStream.Write(bytes, 0, bytes.Length);
                reqStream.Close();

                // A non-success HTTP status raises a WebException here, which lands in the catch
                // block below.
                HttpWebResponse rsp = (HttpWebResponse)webReq.GetResponse();  
                
                // The reply is always decoded as UTF-8, whatever charset the server declares.
                StreamReader reader = new StreamReader(rsp.GetResponseStream(), System.Text.Encoding.UTF8);
                result = reader.ReadToEnd();
                reader.Close();

                rsp.Close();
                reqStream.Close();
            }
            catch (Exception ex)
            {
                // The error is shown with the URL appended and then swallowed, so the method
                // returns "".
                MessageBox.Show(ex.Message + "["+postUrl+"]");  
            }
            return result;
        }
    }
}
