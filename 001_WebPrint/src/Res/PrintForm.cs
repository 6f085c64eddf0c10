/*
 * Shows a small borderless window that silently prints one report as soon as it loads and then
 * closes. The template text and data come either from a queue source built from Protocol.BaseUrl
 * and Protocol.Queue, or from the web service. The web service path fetches the template by id and
 * then queries sources by its type. Both paths then load the template, register the data as
 * "PHPSources" and print without a dialog, reporting problems in message boxes.
 */
namespace WebPrint.Res
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Data;
    using System.Text;
    using System.Windows.Forms;
    using FastReport;
    using WebPrintOCX;

    public class PrintForm : Form
    {
        private IContainer components;
        private System.Windows.Forms.Label label1;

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
            this.label1 = new System.Windows.Forms.Label();
            base.SuspendLayout();
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("幼圆", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
            this.label1.ForeColor = Color.Salmon;
            this.label1.Location = new Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(168, 28);
            this.label1.TabIndex = 0;
            this.label1.Text = "打印中,请稍后……";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            this.label1.DoubleClick += new EventHandler(this.label1_DoubleClick);
            base.AccessibleRole = AccessibleRole.None;
            base.AutoScaleMode = AutoScaleMode.None;
            base.AutoValidate = AutoValidate.Disable;
            this.BackgroundImageLayout = ImageLayout.None;
            base.ClientSize = new Size(168, 28);
            base.ControlBox = false;
            base.Controls.Add(this.label1);
            this.Font = new Font("幼圆", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
            base.FormBorderStyle = FormBorderStyle.None;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "PrintForm";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "打印面板";
            base.Load += new EventHandler(this.PrintForm_Load);
            base.ResumeLayout(false);
        }
        #endregion

        public PrintForm()
        {
            InitializeComponent();
            // 使菜单汉化包生效
            FastReport.Utils.Res.LocaleFolder = Path.GetDirectoryName(this.GetType().Assembly.Location);
            // The Chinese locale is loaded in the constructor, before the Load handler creates and
            // prints the report.
            FastReport.Utils.Res.LoadLocale(FastReport.Utils.Res.LocaleFolder + @"\Chinese (Simplified).frl");
        }

        private void PrintForm_Load(object sender, EventArgs e)
        {
            Report report = new Report();

            // The length test comes first, so an empty id takes the invalid-request branch instead
            // of reaching ToInt32, which would throw on an empty string. An id of "0" is also
            // treated as invalid.
            if (Protocol.Report.Length > 0 && System.Convert.ToInt32(Protocol.Report) != 0)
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

                // Template text that is null, empty or whitespace only is rejected before anything
                // is loaded.
                if (stream == null || stream.Trim().Length == 0)
                {
                    MessageBox.Show("无效的套打模板.");
                    this.Close();
                }
                else
                {
                    byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(stream);
                    MemoryStream streamArray = new MemoryStream(byteArray);

                    report.FileName = name;
                    report.Load(streamArray);
                    report.RegisterData(data, "PHPSources");
                    try
                    {
                        // Turning off the print dialog sends the job straight to the printer. Only
                        // the print call is inside the try, so a load failure above is not caught
                        // here.
                        report.PrintSettings.ShowDialog = false;
                        report.Print();
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show("无效的打印请求！");
            }

            // Every branch ends here, so the window lives only for one print request.
            this.Close();
        }

        /// <summary>
        /// Lets the user close the window by double-clicking the status label.
        /// </summary>
        private void label1_DoubleClick(object sender, EventArgs e)
        {
            this.Close();
        }


    }
}
