/*
 * Drives the orders report window and its SearchDialog through their controls and checks the JSON
 * query the dialog builds, the grid rows after a search, the status text, and what preview and
 * print produce. Ui.Run hands over each form as it appears: the report window's handler clicks
 * search, and the dialog's handler fills in conditions and confirms before the grid is read again.
 * The last test checks the escaping in SearchResultItem's text without any window.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WebPrint;
using WebPrintOCX;
using Xunit;

namespace Tests
{
    public class QueryWindowTests : ServerTest
    {
        private static void Click(Control label)
        {
            // Label has no PerformClick, so the protected Control.OnClick is invoked by reflection
            // to raise its Click event.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty });
        }

        private static void Choose(ValSeaCtrl row, int field, int op, string value)
        {
            Ui.Find<ComboBox>(row, "projectCtrl").SelectedIndex = field;
            Ui.Find<ComboBox>(row, "operateCtrl").SelectedIndex = op;
            Ui.Find<TextBox>(row, "valueControl").Text = value;
        }

        private Form ReportWindow()
        {
            return Program.Open("webprint://report/?type=orders&baseurl=" + Uri.EscapeDataString(BaseUrl));
        }

        private static string[] Customers(Form window)
        {
            return Ui.Find<DataGridView>(window).Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells["Customer"].Value).ToArray();
        }

        [Fact]
        public void SearchOnEachKindOfConditionShowsTheMatchingRows()
        {
            string query = null, status = null;
            string[] before = null, after = null;
            var messages = Ui.Run(() => ReportWindow().ShowDialog(), form =>
            {
                if (form is SearchDialog)
                {
                    // Index 1 of the list's combo box and the first child of the tree's second
                    // node give Region = 1 and Category = 11 in the expected query.
                    Ui.Find<ComboBox>(Ui.Find<SeaListBox>(form)).SelectedIndex = 1;
                    TreeComboBox.TreeComboBox tree = Ui.Find<TreeComboBox.TreeComboBox>(form);
                    tree.SelectedNode = tree.Nodes[1].Nodes[0];
                    ValSeaCtrl first = Ui.Find<ValSeaCtrl>(form);
                    // This row is changed below to Customer LIKE li, so only its last choice
                    // reaches the query; by the expected query, field 1 is Customer, 3 is
                    // OrderDate, operator 4 is <= and 6 is LIKE.
                    Choose(first, 3, 0, "");
                    // The click must add a second condition row, which the next line finds as the
                    // last ValSeaCtrl in rowsPanel.
                    Click(Ui.Find<Label>(first, "eventBtn"));
                    Choose(form.Controls.Find("rowsPanel", true)[0].Controls.OfType<ValSeaCtrl>().Last(), 3, 4, "2014-09-05");
                    Choose(first, 1, 6, "li");
                    Ui.Find<Button>(form, "okBtn").PerformClick();
                    query = ((SearchDialog)form).Query;
                }
                else
                {
                    before = Customers(form);
                    Ui.Find<ToolStrip>(form, "toolStrip").Items["searchBtn"].PerformClick();
                    after = Customers(form);
                    status = Ui.Find<StatusStrip>(form).Items[0].Text;
                    form.Close();
                }
            });
            Assert.Empty(messages);
            Assert.Equal(5, before.Length);
            // The key order follows the list and tree conditions first, then the condition rows
            // from top to bottom.
            Assert.Equal("{\"Region\":[{\"OP\":\"=\",\"VAL\":\"1\"}],\"Category\":[{\"OP\":\"=\",\"VAL\":\"11\"}],"
                + "\"Customer\":[{\"OP\":\"LIKE\",\"VAL\":\"li\"}],\"OrderDate\":[{\"OP\":\"<=\",\"VAL\":\"2014-09-05\"}]}", query);
            Assert.Equal(new[] { "Li Lei" }, after);
            // One matching row gives (1 + 499) / 500 = 1 page in the server's Sources, which
            // always reports page 0.
            Assert.Equal("第 0 页，共 1 页，共 1 条记录", status);
        }

        [Fact]
        public void EmptySearchKeepsEveryRowForPreviewAndPrint()
        {
            string query = null, previewed = null;
            string[] rows = null;
            Ui.Run(() => ReportWindow().ShowDialog(), form =>
            {
                if (form is SearchDialog)
                {
                    Ui.Find<Button>(form, "okBtn").PerformClick();
                    query = ((SearchDialog)form).Query;
                }
                else if (form is WebPrint.Res.ReportForm)
                {
                    ToolStrip tools = Ui.Find<ToolStrip>(form, "toolStrip");
                    tools.Items["searchBtn"].PerformClick();
                    rows = Customers(form);
                    tools.Items["previewBtn"].PerformClick();
                    tools.Items["printBtn"].PerformClick();
                    form.Close();
                }
                else
                {
                    previewed = Ui.Find<TextBox>(form).Text;
                    form.Close();
                }
            });
            // Confirming with no conditions gives {}, and the search then keeps all five rows.
            Assert.Equal("{}", query);
            Assert.Equal(5, rows.Length);
            Assert.Contains("4  Jim Green  45.5  2014-09-20", previewed);
            Assert.Contains("Order list", Printed);
            Assert.Contains("5  Lily King  1200  2014-10-02", Printed);
        }

        [Fact]
        public void QuotesAndBackslashesAreEscapedInTheQuery()
        {
            SearchResultItem item = new SearchResultItem();
            item.DID = "a\"b\\";
            SearchResultSubItem sub = new SearchResultSubItem();
            sub.OP = "LIKE";
            sub.VAL = "say \"hi\" \\o/";
            item.CFG.Add(sub);
            // ToString gives a property fragment, so it is wrapped in braces to parse; getting the
            // odd key and value back shows quotes and backslashes were escaped.
            JObject query = JObject.Parse("{" + item + "}");
            Assert.Equal("say \"hi\" \\o/", (string)query["a\"b\\"][0]["VAL"]);
        }
    }
}
