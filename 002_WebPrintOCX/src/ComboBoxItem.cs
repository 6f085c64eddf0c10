/*
 * Pairs a shown text with a stored value; ToString returns the text, so list controls display it
 * while code reads Value.
 */
namespace WebPrintOCX
{
    /// <summary>
    /// 下拉框选项：显示文字，保存值
    /// </summary>
    public class ComboBoxItem
    {
        //显示文字
        public string Text;

        //值
        public string Value;

        public ComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
