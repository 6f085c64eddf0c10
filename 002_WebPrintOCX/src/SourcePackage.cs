/*
 * Holds one page of query results in a DataSet, together with paging counters and a DataTable of
 * sort settings. The data, sorts and page total are set only by a constructor and exposed
 * read-only, while the page, page size and total stay public fields that callers may change later.
 */
using System.Data;

namespace WebPrintOCX
{
    public class SourcePackage
    {
        //存放内容
        private DataSet _Data;

        //当前页码
        public int Page;

        //每页对象数
        public int PageSize;

        //总对象数
        public int Total;

        //总页数
        private int _PageTotal;

        //排序方式
        private DataTable _Sorts;

        //由外部提供的内容
        public DataSet Data { get { return _Data; } }

        public int PageTotal { get { return _PageTotal; } }

        public DataTable Sorts { get { return _Sorts; } }

        public SourcePackage()
        {
            //数据
            _Data = new DataSet();

            //预设为不分页显示
            Page = 0;
            // With Page at 0 the default means unpaged display, so 500 serves only as a per-page
            // size.
            PageSize = 500;
            Total = 0;

            //排序
            _Sorts = new DataTable();

            //总页面数
            _PageTotal = 0;
        }

        /// <summary>
        /// pageTotal is stored as given and is not computed from total and pageSize; data and sorts
        /// are kept by reference.
        /// </summary>
        public SourcePackage(DataSet data, int page, int pageSize, int total, int pageTotal, DataTable sorts)
        {
            //数据
            _Data = data;

            Page = page;
            PageSize = pageSize;
            Total = total;

            //排序
            _Sorts = sorts;

            //总页面数
            _PageTotal = pageTotal;
        }
    }
}
