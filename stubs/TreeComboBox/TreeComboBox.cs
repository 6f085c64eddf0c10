// TreeComboBox 控件的替代实现：下拉列表是一棵 TreeView 的组合框，选中的节点显示在框中。
using System.Drawing;
using System.Windows.Forms;

namespace TreeComboBox
{
    public class TreeComboBox : UserControl
    {
        private readonly TextBox textBox = new TextBox();
        private readonly Button dropButton = new Button();
        private readonly TreeView treeView = new TreeView();
        private readonly ToolStripDropDown dropDown = new ToolStripDropDown();

        public event TreeViewEventHandler AfterExpand
        {
            add { treeView.AfterExpand += value; }
            remove { treeView.AfterExpand -= value; }
        }

        public event TreeViewEventHandler AfterCollapse
        {
            add { treeView.AfterCollapse += value; }
            remove { treeView.AfterCollapse -= value; }
        }

        public TreeComboBox()
        {
            textBox.ReadOnly = true;
            textBox.Dock = DockStyle.Fill;
            dropButton.Text = "▼";
            dropButton.Width = 20;
            dropButton.Dock = DockStyle.Right;
            dropButton.Click += delegate { ShowDropDown(); };
            textBox.Click += delegate { ShowDropDown(); };
            treeView.HideSelection = false;
            treeView.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
            {
                // 点击节点文字时选中；点击展开符号只展开
                if (e.Node.Bounds.Contains(e.Location))
                {
                    SelectedNode = e.Node;
                    dropDown.Close();
                }
            };
            ToolStripControlHost host = new ToolStripControlHost(treeView);
            host.AutoSize = false;
            host.Size = new Size(250, 200);
            dropDown.Items.Add(host);
            Controls.Add(textBox);
            Controls.Add(dropButton);
        }

        public TreeNodeCollection Nodes
        {
            get { return treeView.Nodes; }
        }

        public TreeNode SelectedNode
        {
            get { return treeView.SelectedNode; }
            set
            {
                treeView.SelectedNode = value;
                textBox.Text = value == null ? "" : value.Text;
            }
        }

        private void ShowDropDown()
        {
            dropDown.Show(this, new Point(0, Height));
        }
    }
}
