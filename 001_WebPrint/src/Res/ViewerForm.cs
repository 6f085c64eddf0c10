/*
 * Opens a maximized window that loads a template and its data, prepares the report and shows it in
 * an embedded FastReport preview control. The template text and data come either from a queue
 * source or from the web service by template id and then source type. The data is registered under
 * "PHPSources", as the print window does.
 */
namespace WebPrint.Res
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using WebPrintOCX;
    using FastReport;

    public class ViewerForm : Form
    {
        private IContainer components;
        private FastReport.Preview.PreviewControl viewerCtrl;
        /// <summary>
        /// Public alias of the preview control, so code outside the form can reach it.
        /// </summary>
        public FastReport.Preview.PreviewControl viewer;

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
            ComponentResourceManager manager = new ComponentResourceManager(typeof(ViewerForm));
            this.viewerCtrl = new FastReport.Preview.PreviewControl();
            base.SuspendLayout();
            this.viewerCtrl.BackColor = SystemColors.AppWorkspace;
            this.viewerCtrl.Buttons = FastReport.PreviewButtons.Print | FastReport.PreviewButtons.Open | FastReport.PreviewButtons.Save | FastReport.PreviewButtons.Find | FastReport.PreviewButtons.Zoom | FastReport.PreviewButtons.Outline | FastReport.PreviewButtons.Watermark | FastReport.PreviewButtons.Navigator;
            this.viewerCtrl.Dock = DockStyle.Fill;
            this.viewerCtrl.Font = new Font("宋体", 9f);
            this.viewerCtrl.Location = new Point(0, 0);
            this.viewerCtrl.Name = "viewerCtrl";
            this.viewerCtrl.PageOffset = new Point(10, 10);
            this.viewerCtrl.Size = new Size(1084, 639);
            this.viewerCtrl.TabIndex = 0;
            this.viewerCtrl.UIStyle = FastReport.Utils.UIStyle.VisualStudio2005;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(1084, 639);
            base.Controls.Add(this.viewerCtrl);
            base.Icon = (Icon)manager.GetObject("$this.Icon");
            base.Name = "ViewerForm";
            this.Text = "示例公司报表查看器";
            base.WindowState = FormWindowState.Maximized;
            base.Load += new EventHandler(this.ViewerForm_Load);
            base.ResumeLayout(false);
        }
        #endregion

        public ViewerForm()
        {
            InitializeComponent();

            this.viewer = viewerCtrl;

        }

        private void ViewerForm_Load(object sender, EventArgs e)
        {
            // 使菜单汉化包生效
            FastReport.Utils.Res.LocaleFolder = Path.GetDirectoryName(this.GetType().Assembly.Location);
            FastReport.Utils.Res.LoadLocale(FastReport.Utils.Res.LocaleFolder + @"\Chinese (Simplified).frl");

            Report report = new Report();

            // An id of "0" skips everything below, leaving the window open with an empty preview.
            if (System.Convert.ToInt32(Protocol.Report) != 0)
            {
                DataSet data;
                string stream;
                string name;

                if (Protocol.QueueMode == true)
                {
                    // 队列模式
                    DataSource ds = new DataSource(Protocol.BaseUrl, Protocol.Queue);
                    name = ds.tplName;
                    stream = ds.tplStream;
                    data = ds.data;
                }
                else
                {
                    // 正常模式
                    WebService.ReportTemplate reportTpl = WebService.GetReportById(Protocol.Report);
                    WebPrintOCX.SourcePackage package = WebService.GetSources(reportTpl.Type, Protocol.Query, false);
                    data = package.Data;
                    stream = reportTpl.Stream;
                    name = reportTpl.Name;
                }

                if (stream == null || stream.Trim().Length == 0)
                {
                    MessageBox.Show("无效的套打模板.");
                    this.Close();
                    // The return is needed so the closing form does not go on to load an empty
                    // template.
                    return;
                }

                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(stream);
                // The template text is UTF-8 encoded into a memory stream, the form Report.Load
                // reads.
                MemoryStream streamArray = new MemoryStream(byteArray);

                report.FileName = name;
                report.Load(streamArray);
                report.RegisterData(data, "PHPSources");
                // The embedded control is assigned before Prepare, so ShowPrepared renders into
                // this window instead of opening a separate preview window.
                report.Preview = viewer;
                report.Prepare();
                report.ShowPrepared();
            }
        }
    }
}
