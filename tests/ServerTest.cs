using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using FastReport.Utils;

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

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(root, true);
        }
    }
}
