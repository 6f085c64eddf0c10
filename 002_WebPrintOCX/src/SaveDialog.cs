/*
 * Asks for a report name for Save As. The caller shows the dialog and, on OK, reads ReportName,
 * which is the text box content as typed, untrimmed and possibly empty. Enter triggers Save and
 * Escape triggers Cancel, through AcceptButton and CancelButton.
 */
using System;
using System.Windows.Forms;

namespace WebPrintOCX
{
    /// <summary>
    /// 报表另存为：输入报表名称
    /// </summary>
    public class SaveDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label titleCtrl;
        private System.Windows.Forms.TextBox nameCtrl;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;

        public SaveDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 输入的报表名称
        /// </summary>
        public String ReportName
        {
            get { return nameCtrl.Text; }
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
            this.titleCtrl = new System.Windows.Forms.Label();
            this.nameCtrl = new System.Windows.Forms.TextBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // titleCtrl
            // 
            this.titleCtrl.Location = new System.Drawing.Point(12, 15);
            this.titleCtrl.Name = "titleCtrl";
            this.titleCtrl.Size = new System.Drawing.Size(70, 20);
            this.titleCtrl.TabIndex = 0;
            this.titleCtrl.Text = "报表名称:";
            this.titleCtrl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nameCtrl
            // 
            this.nameCtrl.Location = new System.Drawing.Point(88, 15);
            this.nameCtrl.Name = "nameCtrl";
            this.nameCtrl.Size = new System.Drawing.Size(224, 21);
            this.nameCtrl.TabIndex = 1;
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okBtn.Location = new System.Drawing.Point(156, 50);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.TabIndex = 2;
            this.okBtn.Text = "保存";
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(237, 50);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 3;
            this.cancelBtn.Text = "取消";
            // 
            // SaveDialog
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(324, 85);
            this.Controls.Add(this.titleCtrl);
            this.Controls.Add(this.nameCtrl);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "报表另存为";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
