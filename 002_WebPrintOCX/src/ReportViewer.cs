/*
 * A control that lists one report type's data in a read-only grid and lets the user narrow it with
 * a search dialog, then preview or print it. Run must be called first. It stores the type, query
 * and connection settings both in fields and in WebService's shared static settings, then loads
 * the data. Search replaces the query and reloads. Preview and print pass the same settings to a
 * ReportAPI together with the first template of the type.
 */
using System;
using System.Windows.Forms;

namespace WebPrintOCX
{
    /// <summary>
    /// 报表查询器：显示报表类型的数据，可搜索、预览、打印
    /// </summary>
    public class ReportViewer : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton searchBtn;
        private System.Windows.Forms.ToolStripButton previewBtn;
        private System.Windows.Forms.ToolStripButton printBtn;
        private System.Windows.Forms.DataGridView dataGrid;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;

        /// <summary>
        /// Set by Run and reused by every later load or report run; Query also changes after each
        /// confirmed search.
        /// </summary>
        private String Type;
        private String Query;
        private String BaseUrl;
        private String Cookie;
        private String Platform;
        private String PrintCallUrl;

        public ReportViewer()
        {
            InitializeComponent();
        }

        public void Run(String type, String query, String baseUrl = "", String cookie = "", String platform = "", String printCallUrl = "")
        {
            WebService.BaseURL = baseUrl;
            WebService.Cookies = cookie;
            WebService.Platform = platform;
            WebService.CallURL = printCallUrl;

            Type = type;
            Query = query;
            BaseUrl = baseUrl;
            Cookie = cookie;
            Platform = platform;
            PrintCallUrl = printCallUrl;

            LoadSources();
        }

        private void LoadSources()
        {
            SourcePackage pkg = WebService.GetSources(Type, Query, true);
            // Only the first table is shown; a reply with no tables clears the grid.
            dataGrid.DataSource = pkg.Data.Tables.Count > 0 ? pkg.Data.Tables[0] : null;
            statusLabel.Text = String.Format("第 {0} 页，共 {1} 页，共 {2} 条记录", pkg.Page, pkg.PageTotal, pkg.Total);
        }

        /// <summary>
        /// 用该类型的第一个报表模板预览或打印
        /// </summary>
        private void RunReport(int type)
        {
            WebService.ReportTemplate tpl = WebService.GetOneReportByType(Type);
            // An Id of "0" marks that the type has no template, so nothing is run.
            if (tpl.Id == "0")
            {
                MessageBox.Show("该类型没有报表模板。");
                return;
            }
            using (ReportAPI api = new ReportAPI())
            {
                // type is the ReportAPI mode: 1 for preview and 2 for print, as the buttons below
                // pass.
                api.Run(type, tpl.Id, Type, Query, BaseUrl, Cookie, Platform, PrintCallUrl);
            }
        }

        private void searchBtn_Click(object sender, EventArgs e)
        {
            using (SearchDialog dlg = new SearchDialog(Type, Query))
            {
                // Cancel keeps the old query and leaves the grid as it was.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Query = dlg.Query;
                    LoadSources();
                }
            }
        }

        private void previewBtn_Click(object sender, EventArgs e)
        {
            RunReport(1);
        }

        private void printBtn_Click(object sender, EventArgs e)
        {
            RunReport(2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.searchBtn = new System.Windows.Forms.ToolStripButton();
            this.previewBtn = new System.Windows.Forms.ToolStripButton();
            this.printBtn = new System.Windows.Forms.ToolStripButton();
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchBtn,
            this.previewBtn,
            this.printBtn});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(800, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // searchBtn
            // 
            this.searchBtn.Name = "searchBtn";
            this.searchBtn.Text = "搜索";
            this.searchBtn.Click += new System.EventHandler(this.searchBtn_Click);
            // 
            // previewBtn
            // 
            this.previewBtn.Name = "previewBtn";
            this.previewBtn.Text = "预览";
            this.previewBtn.Click += new System.EventHandler(this.previewBtn_Click);
            // 
            // printBtn
            // 
            this.printBtn.Name = "printBtn";
            this.printBtn.Text = "打印";
            this.printBtn.Click += new System.EventHandler(this.printBtn_Click);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid.Location = new System.Drawing.Point(0, 25);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ReadOnly = true;
            this.dataGrid.Size = new System.Drawing.Size(800, 353);
            this.dataGrid.TabIndex = 1;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 378);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(800, 22);
            this.statusStrip.TabIndex = 2;
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            // 
            // ReportViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Name = "ReportViewer";
            this.Size = new System.Drawing.Size(800, 400);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
