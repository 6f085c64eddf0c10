/*
 * Hosts a FastReport designer whose templates are read from and written to a web service. On load
 * it either fetches the template given by Protocol.Report or starts a blank one of Protocol.Type.
 * It then registers data sources under the name "PHPSources" and hands the report to the designer.
 * The designer's open and save dialogs and actions go to handlers that share the reportTpl field.
 * Each dialog handler sets its Id and Name before the matching open or save handler reads or fills
 * its Stream. Stored template data arrives Base64-encoded and is decoded to text before loading.
 */
namespace WebPrint.Res
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using FastReport.Design.StandardDesigner;
    using FastReport.Utils;
    using System.Text;
    using System.IO;
    using System.Data;
    using WebPrintOCX;
    using FastReport;

    public class DesignerForm : Form
    {
        private IContainer components;
        private DesignerControl designerControl;
        public DesignerControl designer;
        /// <summary>
        /// The template being edited, shared by every handler. Load creates it, the dialogs change
        /// its Id and Name, OpenReport reads its Stream, and SaveReport fills it.
        /// </summary>
        private WebService.ReportTemplate reportTpl;

        #region Win生成代码
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(DesignerForm));
            this.designerControl = new DesignerControl();
            ((ISupportInitialize)this.designerControl).BeginInit();
            base.SuspendLayout();
            manager.ApplyResources(this.designerControl, "designerControl");
            this.designerControl.AskSave = true;
            this.designerControl.LayoutState = manager.GetString("designerControl.LayoutState");
            this.designerControl.Name = "designerControl";
            this.designerControl.UIStyle = FastReport.Utils.UIStyle.VisualStudio2005;
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.designerControl);
            base.FormBorderStyle = FormBorderStyle.Fixed3D;
            base.Name = "DesignerForm";
            base.WindowState = FormWindowState.Maximized;
            base.Load += new EventHandler(this.DesignerForm_Load);
            ((ISupportInitialize)this.designerControl).EndInit();
            base.ResumeLayout(false);
        }
        #endregion

        public DesignerForm()
        {
            InitializeComponent();
            // Public alias of the designer control, so code outside the form can reach it.
            this.designer = designerControl;


        }

        private void WireupDesignerEvents()
        {
            // These handlers are added to the static Config.DesignerSettings rather than to this
            // form's designer. Every call to this method therefore adds one more subscription.
            FastReport.Utils.Config.DesignerSettings.CustomOpenDialog += new FastReport.Design.OpenSaveDialogEventHandler(this.DesignerSettings_CustomOpenDialog);
            FastReport.Utils.Config.DesignerSettings.CustomOpenReport += new FastReport.Design.OpenSaveReportEventHandler(this.DesignerSettings_CustomOpenReport);
            FastReport.Utils.Config.DesignerSettings.CustomSaveDialog += new FastReport.Design.OpenSaveDialogEventHandler(this.DesignerSettings_CustomSaveDialog);
            FastReport.Utils.Config.DesignerSettings.CustomSaveReport += new FastReport.Design.OpenSaveReportEventHandler(this.DesignerSettings_CustomSaveReport);
        }

        /// <summary>
        /// Resolves an inherited report's base by name. It scans templates of the current type and
        /// loads each row whose Name equals e.FileName, decoding the Base64 Data and UTF-8 encoding
        /// it into a stream. If no row matches, nothing is loaded; if several match, each loads in
        /// turn.
        /// </summary>
        private void report_LoadBaseReport(object sender, FastReport.CustomLoadEventArgs e)
        {
            // 基础报表：同类型模板中与之同名的那个
            foreach (DataRow dr in WebService.GetReportsOfSameTypeByTpl(reportTpl.Type, reportTpl.Id).Rows)
            {
                if ((string)dr["Name"] == e.FileName)
                    e.Report.Load(new MemoryStream(Encoding.UTF8.GetBytes(Tools.Base64Decode((string)dr["Data"]))));
            }
        }

        private void DesignerSettings_CustomOpenDialog(object sender, FastReport.Design.OpenSaveDialogEventArgs e)
        {
            using (WebPrintOCX.OpenDialog dlg = new WebPrintOCX.OpenDialog())
            {
                DataTable table = WebService.GetReportsOfSameTypeByTpl(reportTpl.Type, reportTpl.Id);
                // The dialog gets a copy, so changes it makes to its rows cannot affect the lookup
                // below, which runs on the original table.
                dlg.ReportsTable = table.Copy();

                bool cancel = dlg.ShowDialog() != DialogResult.OK;
                if (cancel)
                {
                    e.Cancel = cancel;
                    return;
                }

                // Takes the Id and decoded text of the row whose name was chosen. If none matches,
                // Id and Stream keep their old values while Name still changes.
                foreach (DataRow dr in table.Rows)
                {
                    if ((string)dr["Name"] == dlg.ReportName)
                    {
                        reportTpl.Id = (string)dr["Id"];
                        reportTpl.Stream = Tools.Base64Decode((string)dr["Data"]);
                        break;
                    }
                }

                e.Cancel = cancel;
                reportTpl.Name = dlg.ReportName;
                // This name is passed on to CustomOpenReport, but OpenReport loads from the
                // reportTpl.Stream set above, not from the name.
                e.FileName = dlg.ReportName;
            }
        }

        private void DesignerSettings_CustomOpenReport(object sender, FastReport.Design.OpenSaveReportEventArgs e)
        {
            OpenReport(e.Report, e.FileName);
        }

        private void DesignerSettings_CustomSaveDialog(object sender, FastReport.Design.OpenSaveDialogEventArgs e)
        {
            using (WebPrintOCX.SaveDialog saveDlg = new WebPrintOCX.SaveDialog())
            {
                e.Cancel = saveDlg.ShowDialog() != DialogResult.OK;
                if (e.Cancel)
                    return;
                e.FileName = saveDlg.ReportName;
                reportTpl.Name = saveDlg.ReportName; 
                /*
                 * Save As a new report
                 */
                reportTpl.Id = "0";
            }
        }

        private void DesignerSettings_CustomSaveReport(object sender, FastReport.Design.OpenSaveReportEventArgs e)
        {
            // The result only decides whether the message box appears; nothing is set on e.
            if (!SaveReport(e.Report, e.FileName))
                MessageBox.Show("报表模板保存失败！");
        }

        /// <summary>
        /// Loads the template from reportTpl.Stream, not from reportName. The stored text is UTF-8
        /// encoded into a memory stream, and FileName is set from the template name.
        /// </summary>
        private void OpenReport(FastReport.Report report, string reportName)
        {
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(reportTpl.Stream);
            MemoryStream streamArray = new MemoryStream(byteArray);

            report.FileName = reportTpl.Name; 
            report.Load(streamArray);
        }

        private bool SaveReport(FastReport.Report report, string reportName)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                report.Save(ms);
                // Rewinding is required; without it ReadToEnd would start at the end of the saved
                // data and return an empty string.
                ms.Position = 0;
                // StreamReader reads as UTF-8 by default, matching the UTF-8 encoding OpenReport
                // uses when loading the text back.
                StreamReader sr = new StreamReader(ms);
                string tplStream = sr.ReadToEnd();
                reportTpl.Name = reportName;
                reportTpl.Stream = tplStream;
                return WebService.SaveTpl(reportTpl);
            }
        }


        private void DesignerForm_Load(object sender, EventArgs e)
        {
            // 使菜单汉化包生效
            FastReport.Utils.Res.LocaleFolder = Path.GetDirectoryName(this.GetType().Assembly.Location);
            // The locale folder is set to the assembly's directory first, so the Chinese language
            // file is looked up next to this assembly.
            FastReport.Utils.Res.LoadLocale(FastReport.Utils.Res.LocaleFolder + @"\Chinese (Simplified).frl");

            Report report = new Report();
            WireupDesignerEvents();
            // The handler is attached before OpenReport runs, so an inherited template can resolve
            // its base report while it loads.
            report.LoadBaseReport += new FastReport.CustomLoadEventHandler(report_LoadBaseReport);

            // The id is parsed as an integer. For example, "15" fetches and opens template 15,
            // while "0" creates an empty template carrying only Protocol.Type.
            if (System.Convert.ToInt32(Protocol.Report) != 0)
            {
                reportTpl = WebService.GetReportById(Protocol.Report);
                OpenReport(report, reportTpl.Name);
            }
            else
            {
                reportTpl = new WebService.ReportTemplate();
                reportTpl.Type = Protocol.Type;

            }

            // Sources are chosen by the template's type in both branches: a fetched template uses
            // its stored Type, and a new one uses Protocol.Type.
            WebPrintOCX.SourcePackage package = WebService.GetSources(reportTpl.Type, Protocol.Query, false);
            report.RegisterData(package.Data, "PHPSources");

            designer.Report = report;
            designer.RefreshLayout();
        }

    }
}
