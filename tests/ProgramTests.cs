using System;
using System.Windows.Forms;
using WebPrint;
using WebPrintOCX;
using Xunit;

namespace Tests
{
    public class ProgramTests : ServerTest
    {
        /// <summary>
        /// BaseUrl is escaped so its colon and slashes stay inside the baseurl value; values is
        /// appended as is, so it must start with an ampersand and be escaped already.
        /// </summary>
        private string Link(string action, string values)
        {
            return "webprint://" + action + "/?baseurl=" + Uri.EscapeDataString(BaseUrl) + values;
        }

        /// <summary>
        /// Percent-escaped query {"Region":[{"OP":"=","VAL":"2"}]}, so only rows whose Region is 2
        /// reach the report.
        /// </summary>
        private const string Region2 = "&report=1&type=orders&query=%7B%22Region%22%3A%5B%7B%22OP%22%3A%22%3D%22%2C%22VAL%22%3A%222%22%7D%5D%7D";

        [Theory]
        [InlineData(Region2, "2  Han Meimei  88  2014-09-05", "Li Lei")]
        [InlineData("&report=2&queue=q1", "Lin Tao  region 1  category 21", "Han Meimei")]
        public void PrintLinkPrintsTheRows(string values, string printed, string left)
        {
            var messages = Ui.Run(() => Program.Open(Link("print", values)).ShowDialog());
            Assert.Empty(messages);
            // Fields are joined by two spaces; the customer in left belongs to a row the query or
            // queue leaves out, so its absence shows the rows were filtered.
            Assert.Contains(printed, Printed);
            Assert.DoesNotContain(left, Printed);
        }

        [Theory]
        [InlineData(Region2, "5  Lily King  1200  2014-10-02", "Li Lei")]
        [InlineData("&report=2&queue=q1", "Li Lei  region 1  category 11", "Han Meimei")]
        public void ViewLinkPreviewsTheRows(string values, string shown, string left)
        {
            string text = null;
            Ui.Run(() => Program.Open(Link("view", values)).ShowDialog(), form =>
            {
                text = Ui.Find<TextBox>(form).Text;
                form.Close();
            });
            Assert.Contains(shown, text);
            Assert.DoesNotContain(left, text);
        }

        [Fact]
        public void DesignLinkOpensTheTemplateAndSavesTheEdit()
        {
            string opened = null;
            Ui.Run(() => Program.Open(Link("design", "&report=2&type=orders")).ShowDialog(), form =>
            {
                TextBox frx = Ui.Find<TextBox>(form, "frx");
                opened = frx.Text;
                frx.Text = frx.Text.Replace("Orders by region", "Orders of each region");
                Ui.Find<ToolStrip>(form).Items["save"].PerformClick();
                form.Close();
            });
            Assert.Contains("Orders by region", opened);
            // Read back from the server: the name must be unchanged while the template body
            // carries the edit.
            WebService.ReportTemplate saved = WebService.GetReportById("2");
            Assert.Equal("订单地区", saved.Name);
            Assert.Contains("Text=\"Orders of each region\"", saved.Stream);
        }

        [Fact]
        public void DesignLinkLoadsTheBaseReportKeepsTheTemplateThroughCancelledDialogsAndTellsAFailedSave()
        {
            SaveDerivedTemplate();
            var messages = Ui.Run(() => Program.Open(Link("design", "&report=3&type=orders")).ShowDialog(),
                form => EditThroughCancelledDialogs(form, "Derived page", "Edited page"));
            // The base report's page text must come before the derived page, as Load puts the base
            // pages first.
            Assert.Matches("(?s)Order list.*Derived page", Opened);
            WebService.ReportTemplate saved = WebService.GetReportById("3");
            Assert.Equal("Derived", saved.Name);
            Assert.Contains("Text=\"Edited page\"", saved.Stream);
            // The base template 2 must keep its text, and looking up id 4 must give Id "0", so the
            // edits created no new template.
            Assert.Contains("Orders by region", WebService.GetReportById("2").Stream);
            Assert.Equal("0", WebService.GetReportById("4").Id);
            Assert.Equal(new[] { "报表模板保存失败！" }, messages);
        }

        [Fact]
        public void MistakenLinksSaySoAndPrintNothing()
        {
            var messages = Ui.Run(() => Program.Open(Link("print", "&report=0&type=orders")).ShowDialog());
            Assert.Equal(new[] { "无效的打印请求！" }, messages);
            Form window = null;
            // An unknown action opens no window and raises exactly one message.
            messages = Ui.Run(() => window = Program.Open(Link("delete", "&report=1")));
            Assert.Null(window);
            Assert.Single(messages);
            Assert.Equal("", Printed);
        }
    }
}
