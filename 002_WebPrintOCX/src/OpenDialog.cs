/*
 * Lets the user pick one report template by name. The caller assigns ReportsTable, which refills
 * the list from its Name column, then shows the dialog and reads ReportName. The Open button and a
 * double-click on an item close it with OK, and Cancel or Escape returns Cancel.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace WebPrintOCX
{
    /// <summary>
    /// 打开报表模板：从同类型的模板中选择一个
    /// </summary>
    public class OpenDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox reportsCtrl;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;
        private DataTable _ReportsTable;

        public OpenDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 可选的报表模板，字段包括[Id, Name]
        /// </summary>
        public DataTable ReportsTable
        {
            get { return _ReportsTable; }
            set
            {
                _ReportsTable = value;
                reportsCtrl.Items.Clear();
                // Items hold names only, so the Id of the chosen template must be looked up again
                // in ReportsTable by its name.
                foreach (DataRow row in value.Rows)
                {
                    reportsCtrl.Items.Add((String)row["Name"]);
                }
            }
        }

        /// <summary>
        /// 选中的报表名称
        /// </summary>
        public String ReportName
        {
            // Empty when nothing is selected. The Open button returns OK even then, whereas a
            // double-click needs a selected item.
            get { return reportsCtrl.SelectedItem == null ? "" : (String)reportsCtrl.SelectedItem; }
        }

        private void reportsCtrl_DoubleClick(object sender, EventArgs e)
        {
            if (reportsCtrl.SelectedItem != null)
            {
                this.DialogResult = DialogResult.OK;
            }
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
            this.reportsCtrl = new System.Windows.Forms.ListBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // reportsCtrl
            // 
            this.reportsCtrl.FormattingEnabled = true;
            this.reportsCtrl.ItemHeight = 12;
            this.reportsCtrl.Location = new System.Drawing.Point(12, 12);
            this.reportsCtrl.Name = "reportsCtrl";
            this.reportsCtrl.Size = new System.Drawing.Size(300, 208);
            this.reportsCtrl.TabIndex = 0;
            this.reportsCtrl.DoubleClick += new System.EventHandler(this.reportsCtrl_DoubleClick);
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(156, 230);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.TabIndex = 1;
            this.okBtn.Text = "打开";
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(237, 230);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 2;
            this.cancelBtn.Text = "取消";
            // 
            // OpenDialog
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(324, 265);
            this.Controls.Add(this.reportsCtrl);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "打开报表";
            this.ResumeLayout(false);
        }
    }
}
