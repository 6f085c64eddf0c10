using System.Collections.Generic;

namespace WebPrintOCX
{
    /// <summary>
    /// 单笔数据查询结果
    /// </summary>
    public class SearchResultItem
    {
        //主键
        public string DID;

        //辅助信息
        //参照： SearchResultSubItem.ToString()
        public List<SearchResultSubItem> CFG;

        public SearchResultItem()
        {
            DID = "";
            CFG = new List<SearchResultSubItem>();
        }

        /// <summary>
        /// Writes "DID":[a,b] with each sub item's text joined by commas, or "DID":[] when CFG is
        /// empty. DID is escaped for JSON.
        /// </summary>
        public override string ToString()
        {
            string json = "\"" + Escape(DID) + "\":[";
            string separator = "";
            foreach (SearchResultSubItem item in CFG)
            {
                json += separator + item.ToString();
                separator = ",";
            }
            json += "]";
            return json;
        }

        /// <summary>
        /// JSON 字符串转义：反斜杠与引号
        /// </summary>
        internal static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
