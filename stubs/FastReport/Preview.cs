// 替身：报表引擎 FastReport .NET 的预览控件，以文本显示准备好的页。
using System.Drawing;
using System.Windows.Forms;
using FastReport.Utils;

namespace FastReport.Preview
{
    public class PreviewControl : UserControl
    {
        private readonly TextBox pages = new TextBox();

        /// <summary>
        /// Never read here; FastReport applies them to toolbar, page offset and style.
        /// </summary>
        public PreviewButtons Buttons;
        public Point PageOffset;
        public UIStyle UIStyle;

        public PreviewControl()
        {
            pages.Multiline = true;
            pages.ReadOnly = true;
            pages.ScrollBars = ScrollBars.Both;
            pages.Dock = DockStyle.Fill;
            pages.Name = "pages";
            Controls.Add(pages);
        }

        internal void ShowReport(Report report)
        {
            pages.Text = report.PagesText();
        }
    }
}
