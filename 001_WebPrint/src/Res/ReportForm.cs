/*
 * Shows a maximized window filled by a ReportViewer control. Once the viewer loads, it runs the
 * viewer with the type, query, base URL, cookie and platform taken from Protocol.
 */
namespace WebPrint.Res
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using WebPrintOCX;
    using System.IO;
    using FastReport;

    public class ReportForm : Form
    {
        private IContainer components;
        private ReportViewer reportViewer;

        public ReportForm()
        {
            InitializeComponent();
            // 使菜单汉化包生效
            FastReport.Utils.Res.LocaleFolder = Path.GetDirectoryName(this.GetType().Assembly.Location);
            FastReport.Utils.Res.LoadLocale(FastReport.Utils.Res.LocaleFolder + @"\Chinese (Simplified).frl");
        }

        private void reportViewer_Load(object sender, EventArgs e)
        {
            // This runs from the viewer's Load event, so Protocol is read once the control is
            // about to be shown rather than when the form is constructed. The last argument is an
            // empty string.
            reportViewer.Run(Protocol.Type, Protocol.Query, 
                Protocol.BaseUrl, Protocol.Cookie, Protocol.Platform, "");
        }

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
            ComponentResourceManager manager = new ComponentResourceManager(typeof(ReportForm));
            this.reportViewer = new ReportViewer();
            base.SuspendLayout();
            this.reportViewer.Dock = DockStyle.Fill;
            this.reportViewer.Location = new System.Drawing.Point(0, 0);
            this.reportViewer.Margin = new Padding(0);
            this.reportViewer.Name = "reportViewer";
            this.reportViewer.Size = new System.Drawing.Size(1250, 619);
            this.reportViewer.TabIndex = 0;
            this.reportViewer.Load += new EventHandler(this.reportViewer_Load);
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(1250, 619);
            base.Controls.Add(this.reportViewer);
            base.Icon = (System.Drawing.Icon)manager.GetObject("$this.Icon");
            base.Name = "ReportForm";
            this.Text = "示例公司报表查询器";
            base.WindowState = FormWindowState.Maximized;
            base.ResumeLayout(false);
        }
        #endregion

    }
}
