/*
 * Holds one search field's settings, built once from server-supplied strings and read-only
 * afterwards. The constructor maps a type code to a SearchDialog control kind and turns an
 * optional Base64 XML payload into a DataTable. The item's name is what a ComboBox displays for
 * it.
 */
using System;
using System.Data;

namespace WebPrintOCX
{
    /// <summary>
    /// 搜索数据元素
    /// </summary>
    public class SearchItem
    {
        /// <summary>
        /// All five fields are set only in the constructor and exposed through getter-only
        /// properties, so an item never changes after creation.
        /// </summary>
        SearchDialog.SearchControlType _Type;
        string _Value;
        string _Name;
        string _FieldId;
        DataTable _Data;

        /// <summary>
        /// 搜索元素类型
        /// </summary>
        public SearchDialog.SearchControlType Type
        {
            get { return _Type; }
        }

        /// <summary>
        /// 缺省值
        /// </summary>
        public string Value
        {
            get { return _Value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// 字段标识
        /// </summary>
        public string FieldId
        {
            get { return _FieldId; }
        }

        /// <summary>
        /// 缺省数据集
        /// </summary>
        public DataTable Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type">类型标识</param>
        /// <param name="name">名称</param>
        /// <param name="value">缺省值</param>
        /// <param name="fieldId">字段标识</param>
        /// <param name="dataXml">缺省数据集XML</param>
        public SearchItem(string type, string name, string value, string fieldId, string dataXml)
        {
            // Maps "1" to Text, "2" to ComboBox, "3" to Tree and "4" to DateTime; any other code,
            // including null or "5", falls back to Text.
            _Type = type == "1" ? SearchDialog.SearchControlType.Text : (type == "2" ? SearchDialog.SearchControlType.ComboBox : (type == "3" ? SearchDialog.SearchControlType.Tree : (type == "4" ? SearchDialog.SearchControlType.DateTime : SearchDialog.SearchControlType.Text)));
            _Name = name;
            _Value = value;
            _FieldId = fieldId;
            // Null or empty dataXml gives an empty DataTable, so Data is never null; otherwise the
            // text is Base64-decoded before being parsed as XML.
            _Data = string.IsNullOrEmpty(dataXml) ? new DataTable() : Tools.XmlStringToDataTable(Tools.Base64Decode(dataXml));
        }

        /// <summary>
        /// ComboBox控件使用，显示ToString()值
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _Name;
        }
    }
}
