// 替身：报表引擎 FastReport .NET 的简易替身，只含本项目用到的类型与成员。
// 模板以 FRX XML 保存；Prepare 把模板按数据生成文本页，供导出 PDF、替身打印机、预览与设计窗口使用。
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using FastReport.Design.StandardDesigner;
using FastReport.Export;
using FastReport.Preview;

namespace FastReport
{
    public delegate void CustomLoadEventHandler(object sender, CustomLoadEventArgs e);

    public class CustomLoadEventArgs : EventArgs
    {
        public Report Report;
        public string FileName;
    }

    [Flags]
    public enum PreviewButtons
    {
        Print = 1, Open = 2, Save = 4, Find = 8, Zoom = 16, Outline = 32, Watermark = 64, Navigator = 128
    }

    public class PrintSettings
    {
        public bool ShowDialog = true;
    }

    public class Report : IDisposable
    {
        private XmlDocument frx = New("<Report><ReportPage Name=\"Page1\" /></Report>");
        private readonly Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();
        internal List<List<string>> Pages;

        public event CustomLoadEventHandler LoadBaseReport;
        public string FileName = "";
        public PrintSettings PrintSettings = new PrintSettings();
        public PreviewControl Preview;

        private static XmlDocument New(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return doc;
        }

        /// <summary>FRX 文本，设计窗口编辑的就是它</summary>
        internal string Frx
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                Save(stream);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray()).TrimStart('\uFEFF');
            }
            set { Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value))); }
        }

        public void Load(Stream stream)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(stream);
            string baseName = doc.DocumentElement.GetAttribute("BaseReport");
            if (baseName.Length > 0 && LoadBaseReport != null)
            {
                // 继承的报表：基础报表的页在前，本报表的页在后
                CustomLoadEventArgs e = new CustomLoadEventArgs();
                e.Report = new Report();
                e.FileName = baseName;
                LoadBaseReport(this, e);
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    e.Report.frx.DocumentElement.AppendChild(e.Report.frx.ImportNode(node, true));
                doc = e.Report.frx;
            }
            frx = doc;
            Pages = null;
        }

        public void Save(Stream stream)
        {
            frx.Save(stream);
        }

        /// <summary>数据集的每张表以自己的表名登记</summary>
        public void RegisterData(DataSet data, string name)
        {
            foreach (DataTable table in data.Tables)
                tables[table.TableName] = table;
        }

        /// <summary>每个 ReportPage 生成一页：各 band 依次输出，DataBand 对数据源的每一行输出一次</summary>
        public bool Prepare()
        {
            Pages = new List<List<string>>();
            foreach (XmlElement page in frx.GetElementsByTagName("ReportPage"))
            {
                List<string> lines = new List<string>();
                foreach (XmlNode band in page.ChildNodes)
                {
                    if (!(band is XmlElement))
                        continue;
                    string source = ((XmlElement)band).GetAttribute("DataSource");
                    if (band.Name == "DataBand" && tables.ContainsKey(source))
                    {
                        foreach (DataRow row in tables[source].Rows)
                            lines.Add(BandText((XmlElement)band, source, row));
                    }
                    else if (band.Name != "DataBand")
                    {
                        lines.Add(BandText((XmlElement)band, null, null));
                    }
                }
                Pages.Add(lines);
            }
            // Always true in this stub; FastReport's Prepare returns false when the report could
            // not be prepared.
            return true;
        }

        private static string BandText(XmlElement band, string source, DataRow row)
        {
            List<string> texts = new List<string>();
            foreach (XmlElement text in band.GetElementsByTagName("TextObject"))
            {
                texts.Add(Regex.Replace(text.GetAttribute("Text"), @"\[([^\[\]\.]+)\.([^\[\]]+)\]", delegate(Match m)
                {
                    if (row != null && m.Groups[1].Value == source && row.Table.Columns.Contains(m.Groups[2].Value))
                        return Convert.ToString(row[m.Groups[2].Value]);
                    return m.Value;
                }));
            }
            return string.Join("  ", texts.ToArray());
        }

        internal string PagesText()
        {
            if (Pages == null)
                Prepare();
            List<string> all = new List<string>();
            foreach (List<string> page in Pages)
                all.Add(string.Join(Environment.NewLine, page.ToArray()));
            return string.Join(Environment.NewLine + "\f" + Environment.NewLine, all.ToArray());
        }

        public void ShowPrepared()
        {
            if (Preview != null)
                Preview.ShowReport(this);
            else
                ShowPreviewWindow();
        }

        public void Show()
        {
            Prepare();
            ShowPrepared();
        }

        private void ShowPreviewWindow()
        {
            PreviewControl preview = new PreviewControl();
            preview.ShowReport(this);
            ShowWindow(preview);
        }

        private void ShowWindow(Control content)
        {
            using (Form form = new Form())
            {
                content.Dock = DockStyle.Fill;
                form.Text = FileName;
                form.Size = new System.Drawing.Size(800, 600);
                form.Controls.Add(content);
                form.ShowDialog();
            }
        }

        /// <summary>替身打印机：环境变量 PRINTER_FOLDER 所指的文件夹（缺省为临时文件夹），每次打印一个文件</summary>
        public void Print()
        {
            // PrintSettings.ShowDialog is never read here, while FastReport shows a print dialog
            // before printing when it is true.
            Prepare();
            string folder = Environment.GetEnvironmentVariable("PRINTER_FOLDER");
            if (string.IsNullOrEmpty(folder))
                folder = Path.GetTempPath();
            File.WriteAllText(Path.Combine(folder, "print-" + Guid.NewGuid().ToString() + ".txt"), PagesText());
        }

        public void Design()
        {
            DesignerControl designer = new DesignerControl();
            designer.Report = this;
            ShowWindow(designer);
        }

        public void Export(ExportBase export, string fileName)
        {
            if (Pages == null)
                Prepare();
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
                export.Export(this, stream);
        }

        /// <summary>
        /// Empty here, unlike FastReport's Report, whose Dispose releases the report's objects.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace FastReport.Table
{
    public class TableObject
    {
    }
}
