using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using FastReport.Utils;
using WebPrintOCX;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A report server on a free loopback port with a copy of the shipped data, and an empty
    /// folder as the stand-in printer.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "webprint-" + Guid.NewGuid());
        private readonly ReportServer.Server server;
        protected readonly string Data;
        protected readonly string Printer;
        protected readonly string BaseUrl;

        protected ServerTest()
        {
            Data = Path.Combine(root, "data");
            Printer = Path.Combine(root, "printer");
            string shipped = Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), "data");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string copy = Data + file.Substring(shipped.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Directory.CreateDirectory(Printer);
            Environment.SetEnvironmentVariable("PRINTER_FOLDER", Printer);

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new ReportServer.Server(port, Data);
            server.Start();
            BaseUrl = "http://127.0.0.1:" + port + "/";

            // The designer's events are global: drop the handlers that an earlier window left.
            foreach (FieldInfo field in typeof(DesignerSettings).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                field.SetValue(Config.DesignerSettings, null);
        }

        protected string Printed
        {
            get { return string.Join("\f", Directory.GetFiles(Printer).Select(File.ReadAllText)); }
        }

        protected string PrintCalls
        {
            get { string log = Path.Combine(Data, "printed.log"); return File.Exists(log) ? File.ReadAllText(log) : ""; }
        }

        /// <summary>Template 3, "Derived": a page of its own after the pages of its base report, template 1.</summary>
        protected void SaveDerivedTemplate()
        {
            WebService.BaseURL = BaseUrl;
            WebService.ReportTemplate derived = new WebService.ReportTemplate { Id = "0", Type = "orders", Name = "Derived",
                Stream = "<Report BaseReport=\"订单列表\"><ReportPage Name=\"Page2\"><ReportTitleBand><TextObject Text=\"Derived page\" /></ReportTitleBand></ReportPage></Report>" };
            Assert.True(WebService.SaveTpl(derived));
        }

        protected string Opened;

        /// <summary>
        /// A designer window's script: the open dialog, with another template picked, and the save-as
        /// dialog are cancelled; the edit is saved, then saved again while the server has lost its
        /// template list.
        /// </summary>
        protected void EditThroughCancelledDialogs(Form form, string from, string to)
        {
            if (form is OpenDialog)
                Ui.Find<ListBox>(form).SelectedItem = "订单地区";
            if (form is OpenDialog || form is SaveDialog)
            {
                form.DialogResult = DialogResult.Cancel;
                return;
            }
            string templates = Path.Combine(Data, "templates.xml");
            TextBox frx = Ui.Find<TextBox>(form, "frx");
            ToolStrip commands = Ui.Find<ToolStrip>(form);
            Opened = frx.Text;
            frx.Text = frx.Text.Replace(from, to);
            foreach (string command in new[] { "open", "saveAs", "save" })
                commands.Items[command].PerformClick();
            File.Move(templates, templates + ".away");
            commands.Items["save"].PerformClick();
            File.Move(templates + ".away", templates);
            form.Close();
        }

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(root, true);
        }
    }
}
