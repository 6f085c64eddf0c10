/*
 * Exercises the report control end to end against the local report server that ServerTest starts:
 * PDF export, printing, preview, the designer, and the COM safety-option calls. Each test creates
 * a ReportAPI in a using block and calls Run with a mode number and a template id. It then checks
 * the printer folder, the server's call log, the stored templates, or the text read off windows
 * that Ui.Run hands to its script. In these tests modes 0, 1 and 2 drive the designer, preview and
 * print.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WebPrintOCX;
using Xunit;

namespace Tests
{
    public class ReportApiTests : ServerTest
    {
        /// <summary>
        /// Query filter passed to Run with one condition, Region equal to 1, so rows from other
        /// regions must be missing from the output.
        /// </summary>
        private const string Region1 = "{\"Region\":[{\"OP\":\"=\",\"VAL\":\"1\"}]}";

        [Fact]
        public void ExportGivesThePagesRowsAsABase64Pdf()
        {
            // Export takes no server url, so the static base URL is pointed at this test's server
            // first.
            WebService.BaseURL = BaseUrl;
            string sources = "<NewDataSet><orders><Id>7</Id><Customer>Zhang San</Customer><Amount>66</Amount><OrderDate>2014-11-11</OrderDate></orders></NewDataSet>";
            string pdf;
            using (ReportAPI api = new ReportAPI())
                pdf = Encoding.GetEncoding("ISO-8859-1").GetString(Convert.FromBase64String(api.Export("1", "orders", sources, "pdf")));
            Assert.StartsWith("%PDF-", pdf);
            // The row comes from the sources XML passed in and is laid out inside a PDF string
            // literal.
            Assert.Contains("(7  Zhang San  66  2014-11-11)", pdf);
            // A row that exists only on the server must be absent, which shows the export uses the
            // given sources rather than a query.
            Assert.DoesNotContain("Li Lei", pdf);
        }

        [Fact]
        public void PrintSendsTheQueriedRowsToThePrinterAndRecordsTheCall()
        {
            // Mode 2 prints without showing a window; the last argument is a url the server should
            // record once printing is done.
            using (ReportAPI api = new ReportAPI())
                api.Run(2, "2", "orders", Region1, BaseUrl, "", "", BaseUrl + "printed/2?job=7");
            Assert.Contains("Li Lei  region 1  category 11", Printed);
            Assert.Contains("Lin Tao  region 1", Printed);
            Assert.DoesNotContain("Han Meimei", Printed);
            // The server logs the path and query of that url exactly once.
            Assert.Equal("/printed/2?job=7", PrintCalls.Trim());
        }

        [Fact]
        public void PreviewShowsThePreparedRows()
        {
            string shown = null;
            using (ReportAPI api = new ReportAPI())
                Ui.Run(() => api.Run(1, "1", "orders", Region1, BaseUrl), form => { shown = Ui.Find<TextBox>(form).Text; form.Close(); });
            Assert.Contains("Order list", shown);
            Assert.Contains("3  Lin Tao  300  2014-09-12", shown);
            Assert.DoesNotContain("Han Meimei", shown);
        }

        [Fact]
        public void DesignerSavesAsANewTemplateAndOpensAnotherOfTheType()
        {
            string listed = null, opened = null;
            using (ReportAPI api = new ReportAPI())
                Ui.Run(() => api.Run(0, "1", "orders", "", BaseUrl), form =>
                {
                    // Save-as dialog: give the new template a name and accept.
                    if (form is SaveDialog)
                    {
                        Ui.Find<TextBox>(form).Text = "Big orders";
                        form.DialogResult = DialogResult.OK;
                    }
                    else if (form is OpenDialog)
                    {
                        // Open dialog: record the listed template names, then pick another
                        // template of the same type.
                        ListBox list = Ui.Find<ListBox>(form);
                        listed = string.Join("|", list.Items.Cast<string>());
                        list.SelectedItem = "订单地区";
                        form.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        // The designer window: edit the template text, then save as and open; each
                        // PerformClick returns only after the branches above have closed its
                        // dialog.
                        TextBox frx = Ui.Find<TextBox>(form, "frx");
                        ToolStrip commands = Ui.Find<ToolStrip>(form);
                        frx.Text = frx.Text.Replace("Order list", "Large orders");
                        commands.Items["saveAs"].PerformClick();
                        commands.Items["open"].PerformClick();
                        opened = frx.Text;
                        form.Close();
                    }
                });

            // Save as created template 3 with the dialog's name, the type passed to Run and the
            // edited text, while template 1 keeps its original text.
            WebService.ReportTemplate saved = WebService.GetReportById("3");
            Assert.Equal("Big orders", saved.Name);
            Assert.Equal("orders", saved.Type);
            Assert.Contains("Text=\"Large orders\"", saved.Stream);
            Assert.Contains("Order list", WebService.GetReportById("1").Stream);
            Assert.Contains("订单地区", listed);
            Assert.Contains("Orders by region", opened);
        }

        [Fact]
        public void ABaseReportsPagesArePrintedFirst()
        {
            // Template 3 names template 1 as its base report, using template 1's stored name.
            SaveDerivedTemplate();
            using (ReportAPI api = new ReportAPI())
                api.Run(2, "3", "orders", Region1, BaseUrl);
            // Singleline mode lets the dots cross page separators, so the base title and rows come
            // first and the derived page ends the printout.
            Assert.Matches("(?s)^Order list.*Lin Tao.*Derived page$", Printed.Trim());
        }

        [Fact]
        public void CancelledDialogsKeepTheTemplateAndAFailedSaveIsTold()
        {
            List<string> messages;
            using (ReportAPI api = new ReportAPI())
                messages = Ui.Run(() => api.Run(0, "1", "orders", "", BaseUrl), form => EditThroughCancelledDialogs(form, "Order list", "Large orders"));
            WebService.ReportTemplate saved = WebService.GetReportById("1");
            // Template 1 keeps its name but holds the edit from the successful save.
            Assert.Equal("订单列表", saved.Name);
            Assert.Contains("Text=\"Large orders\"", saved.Stream);
            Assert.Contains("Orders by region", WebService.GetReportById("2").Stream);
            // No template 3 was created; asking for a missing id returns a template whose Id is
            // "0".
            Assert.Equal("0", WebService.GetReportById("3").Id);
            Assert.Equal(new[] { "报表模板保存失败！" }, messages);
        }

        [Fact]
        public void AnUnknownTemplatePrintsNothing()
        {
            using (ReportAPI api = new ReportAPI())
                Assert.ThrowsAny<Exception>(() => api.Run(2, "99", "orders", "", BaseUrl, "", "", BaseUrl + "printed/99"));
            Assert.Equal("", Printed);
            Assert.Equal("", PrintCalls);
        }

        /// <summary>
        /// For each listed interface id the control reports 3 as supported and one enabled bit, the
        /// option column, accepting only that bit: option 1 accepts 1 and refuses 3 - 1 = 2.
        /// </summary>
        [Theory]
        [InlineData("{00020400-0000-0000-C000-000000000046}", 1)]
        [InlineData("{a6ef9860-c720-11d0-9337-00a0c90dcaa9}", 1)]
        [InlineData("{0000010A-0000-0000-C000-000000000046}", 2)]
        [InlineData("{00000109-0000-0000-C000-000000000046}", 2)]
        [InlineData("{37D84F60-42CB-11CE-8135-00AA004BB851}", 2)]
        public void ContainerLearnsTheControlIsSafe(string iid, int option)
        {
            Guid riid = new Guid(iid);
            int supported = 0, enabled = 0;
            using (ReportAPI api = new ReportAPI())
            {
                Assert.Equal(0, api.GetInterfaceSafetyOptions(ref riid, ref supported, ref enabled));
                Assert.Equal(3, supported);
                Assert.Equal(option, enabled);
                Assert.Equal(0, api.SetInterfaceSafetyOptions(ref riid, option, option));
                // unchecked is needed because the HRESULT literal is larger than int.MaxValue.
                Assert.Equal(unchecked((int)0x80004005), api.SetInterfaceSafetyOptions(ref riid, 3 - option, 3 - option));
            }
        }

        [Fact]
        public void AnUnknownInterfaceIsRefused()
        {
            // A fresh random GUID matches none of the known interface ids, so both calls return
            // the same error code.
            Guid riid = Guid.NewGuid();
            int supported = 0, enabled = 0;
            using (ReportAPI api = new ReportAPI())
            {
                Assert.Equal(unchecked((int)0x80004002), api.GetInterfaceSafetyOptions(ref riid, ref supported, ref enabled));
                Assert.Equal(unchecked((int)0x80004002), api.SetInterfaceSafetyOptions(ref riid, 1, 1));
            }
        }
    }
}
