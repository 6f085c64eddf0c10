/*
 * One row of a free-form search holds a field drop-down, an operator drop-down, a value box and a
 * "+" or "-" label. The constructor adds a "--自定义--" placeholder with an empty FieldId before the
 * given fields, preselects the field whose FieldId matches selectedItem and copies its Value into
 * the box. ToString turns the row into a condition with the chosen operator and the typed text, or
 * returns null if the field id or the text is empty. Clicking the label raises ButtonClicked only
 * when a real field is chosen, and SingleMode only changes the label to "-".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WebPrintOCX
{
    public class ValSeaCtrl : UserControl
    {
        public event EventHandler ButtonClicked;
        private Boolean _SingleMode;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox projectCtrl;
        private System.Windows.Forms.ComboBox operateCtrl;
        private System.Windows.Forms.TextBox valueControl;
        private System.Windows.Forms.Label eventBtn;

        public Boolean SingleMode
        {
            get { return _SingleMode; }
        }

        public SearchItem SelectedItem
        {
            get { return (SearchItem)projectCtrl.SelectedItem; }
        }


        public ValSeaCtrl(Boolean SingleMode = false, List<SearchItem> projects = null, SearchItem selectedItem = null)
        {
            InitializeComponent();
            // With null or empty projects, the field list stays empty, so SelectedItem is null,
            // ToString returns null and clicks never raise the event.
            if (projects != null && projects.Count > 0)
            {
                projectCtrl.Items.Add(new SearchItem("", "--自定义--", "", "", ""));
                foreach (SearchItem item in projects)
                {
                    projectCtrl.Items.Add(item);
                    if (selectedItem != null && item.FieldId == selectedItem.FieldId)
                    {
                        // The +1 skips the placeholder. Matching is by FieldId only, so with
                        // duplicate ids the last match stays selected.
                        var index = projects.IndexOf(item) + 1;
                        projectCtrl.SelectedIndex = index;
                        this.valueControl.Text = selectedItem.Value;
                    }
                }

                // If no field matched, the placeholder is selected so the list never starts with
                // no selection.
                if (projectCtrl.SelectedIndex == -1)
                {
                    projectCtrl.SelectedIndex = 0;
                }
            }
            // The Value strings are copied into OP unchanged, including the "LIKE_S" and "LIKE_E"
            // codes for starts-with and ends-with.
            operateCtrl.Items.Add(new ComboBoxItem("等于", "="));
            operateCtrl.Items.Add(new ComboBoxItem("大于", ">"));
            operateCtrl.Items.Add(new ComboBoxItem("小于", "<"));
            operateCtrl.Items.Add(new ComboBoxItem("大于等于", ">="));
            operateCtrl.Items.Add(new ComboBoxItem("小于等于", "<="));
            operateCtrl.Items.Add(new ComboBoxItem("不等于", "<>"));
            operateCtrl.Items.Add(new ComboBoxItem("包含", "LIKE"));
            operateCtrl.Items.Add(new ComboBoxItem("开头", "LIKE_S"));
            operateCtrl.Items.Add(new ComboBoxItem("结尾", "LIKE_E"));
            operateCtrl.SelectedIndex = 0;

            _SingleMode = SingleMode;
            if (_SingleMode)
            {
                eventBtn.Text = "-";
            }
        }

        private void eventBtn_Click(object sender, EventArgs e)
        {
            // Index 0 is the placeholder, so the event fires only for a real field and only when
            // someone has subscribed.
            if (projectCtrl.SelectedIndex > 0 && ButtonClicked != null)
            {
                ButtonClicked(this, System.EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            var selectedItem = (SearchItem)this.projectCtrl.SelectedItem;
            if (selectedItem != null && this.valueControl.Text.Length > 0 && selectedItem.FieldId.Length > 0)
            {
                SearchResultItem sItem = new SearchResultItem();
                sItem.DID = selectedItem.FieldId;
                SearchResultSubItem subItem = new SearchResultSubItem();

                ComboBoxItem selectOp = (ComboBoxItem)this.operateCtrl.SelectedItem;

                // The operator list is drop-down-only and starts at index 0, so a selection always
                // exists here.
                subItem.OP = selectOp.Value;
                subItem.VAL = this.valueControl.Text;

                sItem.CFG.Add(subItem);

                return sItem.ToString();
            }

            return null;
        }

        /// <summary>
        /// This handler is wired to SelectionChangeCommitted, so only a user's pick resets the row.
        /// The constructor's own SelectedIndex assignments do not clear the value it copied in.
        /// </summary>
        private void projectCtrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.projectCtrl.SelectedIndex == 0)
            {
                this.operateCtrl.SelectedIndex = 0;
                this.valueControl.Text = "";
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
            this.projectCtrl = new System.Windows.Forms.ComboBox();
            this.operateCtrl = new System.Windows.Forms.ComboBox();
            this.valueControl = new System.Windows.Forms.TextBox();
            this.eventBtn = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // projectCtrl
            // 
            this.projectCtrl.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.projectCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.projectCtrl.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.projectCtrl.Font = new System.Drawing.Font("微软雅黑 Light", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.projectCtrl.FormattingEnabled = true;
            this.projectCtrl.Location = new System.Drawing.Point(0, -2);
            this.projectCtrl.Margin = new System.Windows.Forms.Padding(0);
            this.projectCtrl.Name = "projectCtrl";
            this.projectCtrl.Size = new System.Drawing.Size(120, 25);
            this.projectCtrl.TabIndex = 0;
            this.projectCtrl.SelectionChangeCommitted += new System.EventHandler(this.projectCtrl_SelectedIndexChanged);
            // 
            // operateCtrl
            // 
            this.operateCtrl.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.operateCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.operateCtrl.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.operateCtrl.Font = new System.Drawing.Font("微软雅黑 Light", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.operateCtrl.FormattingEnabled = true;
            this.operateCtrl.Location = new System.Drawing.Point(120, -2);
            this.operateCtrl.Margin = new System.Windows.Forms.Padding(0);
            this.operateCtrl.Name = "operateCtrl";
            this.operateCtrl.Size = new System.Drawing.Size(80, 25);
            this.operateCtrl.TabIndex = 1;
            // 
            // valueControl
            // 
            this.valueControl.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.valueControl.BackColor = System.Drawing.SystemColors.Window;
            this.valueControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.valueControl.Font = new System.Drawing.Font("微软雅黑 Light", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.valueControl.ForeColor = System.Drawing.Color.Black;
            this.valueControl.Location = new System.Drawing.Point(200, 2);
            this.valueControl.Margin = new System.Windows.Forms.Padding(0);
            this.valueControl.Name = "valueControl";
            this.valueControl.Size = new System.Drawing.Size(145, 16);
            this.valueControl.TabIndex = 13;
            // 
            // eventBtn
            // 
            this.eventBtn.AutoSize = true;
            this.eventBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.eventBtn.Font = new System.Drawing.Font("微软雅黑 Light", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.eventBtn.Location = new System.Drawing.Point(345, -1);
            this.eventBtn.Margin = new System.Windows.Forms.Padding(0);
            this.eventBtn.Name = "eventBtn";
            this.eventBtn.Size = new System.Drawing.Size(19, 20);
            this.eventBtn.TabIndex = 14;
            this.eventBtn.Text = "+";
            this.eventBtn.Click += new System.EventHandler(this.eventBtn_Click);
            // 
            // ValSeaCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.eventBtn);
            this.Controls.Add(this.valueControl);
            this.Controls.Add(this.operateCtrl);
            this.Controls.Add(this.projectCtrl);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ValSeaCtrl";
            this.Size = new System.Drawing.Size(364, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
