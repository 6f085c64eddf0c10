/*
 * Builds a search form for a report type from the server's search elements and turns the user's
 * entries into a query string. List and tree elements each get their own row control. All other
 * elements share value rows that can add further rows. On OK, the ToString text of each row
 * control is joined into a braced, comma-separated string kept in Query. Cancel leaves the query
 * that was passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace WebPrintOCX
{
    /// <summary>
    /// 搜索对话框：按报表类型的搜索元素生成查询条件
    /// </summary>
    public class SearchDialog : Form
    {
        /// <summary>
        /// 搜索元素类型
        /// </summary>
        public enum SearchControlType
        {
            /// <summary>
            /// 文本
            /// </summary>
            Text,
            /// <summary>
            /// 列表
            /// </summary>
            ComboBox,
            /// <summary>
            /// 树
            /// </summary>
            Tree,
            /// <summary>
            /// 日期
            /// </summary>
            DateTime
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel rowsPanel;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;

        /// <summary>
        /// SearchItems keeps every element in server order; Fields keeps only those that are
        /// neither list nor tree, which the value rows offer as choices.
        /// </summary>
        private List<SearchItem> SearchItems = new List<SearchItem>();
        private List<SearchItem> Fields = new List<SearchItem>();
        private String _Query;

        /// <summary>
        /// 查询条件，确定后为各行条件组成的JSON
        /// </summary>
        public String Query
        {
            get { return _Query; }
        }

        public SearchDialog(String type, String query = "")
        {
            InitializeComponent();
            _Query = query;

            DataTable elements = WebService.GetSearchElements(type);
            foreach (DataRow row in elements.Rows)
            {
                // Type, Name, Value, FieldId and Data must each hold a string in every row, since
                // a DBNull there would make the cast throw.
                SearchItems.Add(new SearchItem((String)row["Type"], (String)row["Name"], (String)row["Value"], (String)row["FieldId"], (String)row["Data"]));
            }

            foreach (SearchItem item in SearchItems)
            {
                switch (item.Type)
                {
                    case SearchControlType.ComboBox:
                        rowsPanel.Controls.Add(new SeaListBox(item, item.Data, item.Value));
                        break;
                    case SearchControlType.Tree:
                        rowsPanel.Controls.Add(new SeaTreeBox(item, item.Data, item.Value));
                        break;
                    default:
                        Fields.Add(item);
                        break;
                }
            }

            if (Fields.Count > 0)
            {
                ValSeaCtrl valSeaCtrl = new ValSeaCtrl(false, Fields);
                valSeaCtrl.ButtonClicked += new EventHandler(valSeaCtrl_ButtonClicked);
                rowsPanel.Controls.Add(valSeaCtrl);
            }
        }

        private void valSeaCtrl_ButtonClicked(object sender, EventArgs e)
        {
            ValSeaCtrl ctrl = (ValSeaCtrl)sender;
            // Rows in SingleMode remove and dispose themselves. Any other row appends a new row
            // seeded with its selected field.
            if (ctrl.SingleMode)
            {
                rowsPanel.Controls.Remove(ctrl);
                ctrl.Dispose();
            }
            else
            {
                // New rows get the same handler, so their button comes back through this method.
                ValSeaCtrl row = new ValSeaCtrl(true, Fields, ctrl.SelectedItem);
                row.ButtonClicked += new EventHandler(valSeaCtrl_ButtonClicked);
                rowsPanel.Controls.Add(row);
            }
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            List<String> parts = new List<String>();
            foreach (Control ctrl in rowsPanel.Controls)
            {
                // Each row control's ToString supplies its fragment, and a null result leaves that
                // row out. Example: fragments a and b give "{a,b}", and no fragments give "{}".
                String part = ctrl.ToString();
                if (part != null)
                {
                    parts.Add(part);
                }
            }
            _Query = "{" + String.Join(",", parts.ToArray()) + "}";
            this.DialogResult = DialogResult.OK;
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
            this.rowsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rowsPanel
            // 
            this.rowsPanel.AutoScroll = true;
            this.rowsPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.rowsPanel.Location = new System.Drawing.Point(12, 12);
            this.rowsPanel.Name = "rowsPanel";
            this.rowsPanel.Size = new System.Drawing.Size(390, 260);
            this.rowsPanel.TabIndex = 0;
            this.rowsPanel.WrapContents = false;
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(246, 282);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.TabIndex = 1;
            this.okBtn.Text = "确定";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(327, 282);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.TabIndex = 2;
            this.cancelBtn.Text = "取消";
            // 
            // SearchDialog
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(414, 317);
            this.Controls.Add(this.rowsPanel);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "搜索";
            this.ResumeLayout(false);
        }
    }
}
