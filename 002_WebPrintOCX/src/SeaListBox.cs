/*
 * A labelled drop-down turns a choice from a table of Id/Name rows into one search condition. The
 * list always begins with "全部", which has an empty value, and then holds one entry per row; the
 * row whose Name equals the value argument is preselected. ToString returns an "=" condition on
 * the field's FieldId with the chosen Id, or null when nothing or "全部" is selected.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace WebPrintOCX
{
    public class SeaListBox : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox dataSelectCtrl;
        private System.Windows.Forms.Label titleCtrl;

        /// <summary>
        /// Provides both the title text and the FieldId written as DID.
        /// </summary>
        private SearchItem SeaItem;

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
            this.dataSelectCtrl = new System.Windows.Forms.ComboBox();
            this.titleCtrl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // dataSelectCtrl
            // 
            this.dataSelectCtrl.FormattingEnabled = true;
            this.dataSelectCtrl.Location = new System.Drawing.Point(100, 2);
            this.dataSelectCtrl.Margin = new System.Windows.Forms.Padding(0);
            this.dataSelectCtrl.Name = "dataSelectCtrl";
            this.dataSelectCtrl.Size = new System.Drawing.Size(264, 20);
            this.dataSelectCtrl.TabIndex = 4;
            // 
            // titleCtrl
            // 
            this.titleCtrl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.titleCtrl.Location = new System.Drawing.Point(0, 3);
            this.titleCtrl.Name = "titleCtrl";
            this.titleCtrl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.titleCtrl.Size = new System.Drawing.Size(100, 20);
            this.titleCtrl.TabIndex = 3;
            this.titleCtrl.Text = "标题";
            this.titleCtrl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SeaListBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataSelectCtrl);
            this.Controls.Add(this.titleCtrl);
            this.Name = "SeaListBox";
            this.Size = new System.Drawing.Size(364, 24);
            this.ResumeLayout(false);
        }

        public SeaListBox(SearchItem seaItem, DataTable data = null, String value = "")
        {
            InitializeComponent();

            this.SeaItem = seaItem;

            dataSelectCtrl.Items.Add(new ComboBoxItem("全部", ""));
            dataSelectCtrl.SelectedIndex = 0;
            if (data != null && data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    // Each row needs string Id and Name columns; any other type, including DBNull,
                    // makes these casts throw.
                    String Id = (String)row["Id"];
                    String Name = (String)row["Name"];

                    ComboBoxItem item = new ComboBoxItem(Name, Id);
                    dataSelectCtrl.Items.Add(item);
                    if (Name == value)
                    {
                        // The +1 skips the leading "全部" item, so row 2 becomes index 3. If several
                        // rows share the name, the last one stays selected.
                        dataSelectCtrl.SelectedIndex = data.Rows.IndexOf(row) + 1;
                    }
                }
            }

            titleCtrl.Text = SeaItem.Name + ":";
        }

        public override string ToString()
        {
            var selectedItem = (ComboBoxItem)this.dataSelectCtrl.SelectedItem;
            // The empty value of "全部" fails this check, so that entry produces no condition.
            if (selectedItem != null && selectedItem.Value.Length > 0)
            {
                SearchResultItem sItem = new SearchResultItem();
                sItem.DID = SeaItem.FieldId;
                SearchResultSubItem subItem = new SearchResultSubItem();

                subItem.OP = "=";
                subItem.VAL = selectedItem.Value;

                sItem.CFG.Add(subItem);

                return sItem.ToString();
            }

            return null;
        }
    }
}
