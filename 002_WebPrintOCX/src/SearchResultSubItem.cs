namespace WebPrintOCX
{
    /// <summary>
    /// 单个查询条件
    /// </summary>
    public class SearchResultSubItem
    {
        //操作符：= > < >= <= <> LIKE LIKE_S LIKE_E
        public string OP;

        //值
        public string VAL;

        public SearchResultSubItem()
        {
            OP = "=";
            VAL = "";
        }

        /// <summary>
        /// Writes {"OP":"…","VAL":"…"}, VAL escaped for JSON.
        /// </summary>
        public override string ToString()
        {
            return "{\"OP\":\"" + OP + "\",\"VAL\":\"" + SearchResultItem.Escape(VAL) + "\"}";
        }
    }
}
