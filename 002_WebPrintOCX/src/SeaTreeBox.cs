/*
 * A labelled tree drop-down is built from a flat table of Id/Pid/Name rows and turns the selected
 * node into one search condition. Rows with Pid "0" become roots, and AppendChild recursively
 * attaches each row whose Pid equals its parent's Id. A "全部" node tagged "-1" always comes first.
 * ToString returns an "=" condition on the field's FieldId with the selected node's Id, or null
 * for no selection or "全部". The expand and collapse handlers switch a node's image index between 0
 * and 1.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace WebPrintOCX
{
    public class SeaTreeBox : UserControl
    {
        private TreeComboBox.TreeComboBox TreeComboBox;
        SearchItem SeaItem;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label titleCtrl;

        public SeaTreeBox(SearchItem seaItem, DataTable data = null, String value = "")
        {
            InitializeComponent();
            // InitControls creates TreeComboBox, so it must run before the event wiring and node
            // filling below.
            this.InitControls();

            this.SeaItem = seaItem;

            this.TreeComboBox.AfterExpand += new TreeViewEventHandler(treeComboBox1_AfterExpand);
            this.TreeComboBox.AfterCollapse += new TreeViewEventHandler(treeComboBox1_AfterCollapse);

            this.TreeComboBox.Nodes.Clear();
            TreeNode tn = new TreeNode();
            tn.Text = "全部";
            // The tag "-1" marks "全部", and ToString uses it to skip that node.
            tn.Tag = "-1";
            this.TreeComboBox.Nodes.Add(tn);

            if (data != null && data.Rows.Count > 0)
            {
                foreach (DataRow row in data.Rows)
                {
                    String Pid = (String)row["Pid"];
                    // Rows whose Pid is neither "0" nor the Id of any reachable row never appear
                    // in the tree.
                    if (Pid == "0")
                    {
                        String Id = (String)row["Id"];
                        String Name = (String)row["Name"];
                        TreeNode node = new TreeNode();
                        node.Text = Name;
                        node.Tag = Id;
                        AppendChild(data, node, Id);
                        this.TreeComboBox.Nodes.Add(node);
                    }
                }
            }

            titleCtrl.Text = SeaItem.Name + ":";
        }

        /// <summary>
        /// The whole table is scanned once per node, so n rows cost about n² row visits. The rows
        /// must form a tree, because a Pid chain that leads back to its own row would recurse
        /// without end.
        /// </summary>
        private void AppendChild(DataTable data, TreeNode tnParent, String parentId)
        {
            foreach (DataRow row in data.Rows)
            {
                String Pid = (String)row["Pid"];
                if (Pid == parentId)
                {
                    String Id = (String)row["Id"];
                    String Name = (String)row["Name"];
                    TreeNode node = new TreeNode();
                    node.Text = Name;
                    node.Tag = Id;
                    // Each child gets its full subtree before it is attached to its parent.
                    AppendChild(data, node, Id);
                    tnParent.Nodes.Add(node);
                }
            }

        }

        private void InitControls()
        {
            this.TreeComboBox = new TreeComboBox.TreeComboBox();

            // 
            // TreeComboBox
            // 
            this.TreeComboBox.AutoSize = false;
            this.TreeComboBox.Font = new System.Drawing.Font("微软雅黑 Light", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TreeComboBox.Location = new System.Drawing.Point(84, 2);
            this.TreeComboBox.Margin = new System.Windows.Forms.Padding(0);
            this.TreeComboBox.Size = new System.Drawing.Size(278, 20);
            // Setting Parent adds the combo to this control's Controls, which is why it is not
            // added explicitly.
            this.TreeComboBox.Parent = this;
        }

        private void treeComboBox1_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.ImageIndex == 1)
            {
                // Only index 1 turns back to 0, so nodes with any other image index keep it.
                e.Node.ImageIndex = e.Node.SelectedImageIndex = 0;
            }
        }

        private void treeComboBox1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node.ImageIndex == 0)
            {
                e.Node.ImageIndex = e.Node.SelectedImageIndex = 1;
            }
        }

        public override string ToString()
        {
            TreeNode selectedItem = this.TreeComboBox.SelectedNode;
            // Every node built here has a Tag, so Tag.ToString cannot meet a null tag from this
            // control's own nodes.
            if (selectedItem != null && selectedItem.Text.Length > 0 && selectedItem.Tag.ToString() != "-1")
            {
                SearchResultItem sItem = new SearchResultItem();
                sItem.DID = SeaItem.FieldId;
                SearchResultSubItem subItem = new SearchResultSubItem();

                subItem.OP = "=";
                subItem.VAL = selectedItem.Tag.ToString();

                sItem.CFG.Add(subItem);

                return sItem.ToString();
            }

            return null;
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
            this.SuspendLayout();
            // 
            // titleCtrl
            // 
            this.titleCtrl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.titleCtrl.Location = new System.Drawing.Point(0, 2);
            this.titleCtrl.Name = "titleCtrl";
            this.titleCtrl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.titleCtrl.Size = new System.Drawing.Size(84, 20);
            this.titleCtrl.TabIndex = 0;
            this.titleCtrl.Text = "标题";
            this.titleCtrl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SeaTreeBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.titleCtrl);
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.Name = "SeaTreeBox";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Size = new System.Drawing.Size(364, 24);
            this.ResumeLayout(false);
        }
    }
}
