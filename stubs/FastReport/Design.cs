// 替身：报表引擎 FastReport .NET 的设计器部分：设计控件显示模板的 FRX 文本供编辑，
// 打开、保存、另存为按 DesignerSettings 的事件进行。
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FastReport.Utils;

namespace FastReport.Design
{
    public delegate void OpenSaveDialogEventHandler(object sender, OpenSaveDialogEventArgs e);
    public delegate void OpenSaveReportEventHandler(object sender, OpenSaveReportEventArgs e);

    public class OpenSaveDialogEventArgs : EventArgs
    {
        public bool Cancel;
        public string FileName = "";
    }

    public class OpenSaveReportEventArgs : EventArgs
    {
        public readonly Report Report;
        public readonly string FileName;

        public OpenSaveReportEventArgs(Report report, string fileName)
        {
            Report = report;
            FileName = fileName;
        }
    }
}

namespace FastReport.Design.PageDesigners
{
    public class PageDesignerBase
    {
    }
}

namespace FastReport.Design.StandardDesigner
{
    public class DesignerControl : UserControl, ISupportInitialize
    {
        /// <summary>
        /// The stub edits the report as raw FRX text in a text box with three command buttons,
        /// unlike FastReport, whose DesignerControl is a visual page designer.
        /// </summary>
        private readonly TextBox frx = new TextBox();
        private readonly ToolStrip commands = new ToolStrip();
        private Report report;

        public bool AskSave;
        public string LayoutState;
        public UIStyle UIStyle;

        public DesignerControl()
        {
            frx.Multiline = true;
            frx.ScrollBars = ScrollBars.Both;
            frx.Dock = DockStyle.Fill;
            frx.Name = "frx";
            commands.Items.Add("打开").Name = "open";
            commands.Items.Add("保存").Name = "save";
            commands.Items.Add("另存为").Name = "saveAs";
            commands.Items["open"].Click += delegate { Config.DesignerSettings.OnOpen(Apply()); RefreshLayout(); };
            commands.Items["save"].Click += delegate { Config.DesignerSettings.OnSave(Apply(), false); };
            commands.Items["saveAs"].Click += delegate { Config.DesignerSettings.OnSave(Apply(), true); };
            Controls.Add(frx);
            Controls.Add(commands);
        }

        public Report Report
        {
            get { return report; }
            set { report = value; RefreshLayout(); }
        }

        /// <summary>编辑过的 FRX 文本载入报表</summary>
        private Report Apply()
        {
            if (frx.Text != report.Frx)
                report.Frx = frx.Text;
            return report;
        }

        public void RefreshLayout()
        {
            frx.Text = report == null ? "" : report.Frx;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
