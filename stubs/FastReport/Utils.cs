// 替身：报表引擎 FastReport .NET 的 FastReport.Utils 部分（本项目用到的成员）。
using FastReport.Design;

namespace FastReport.Utils
{
    public enum UIStyle
    {
        VisualStudio2005
    }

    public static class Res
    {
        public static string LocaleFolder;

        /// <summary>替身没有需要翻译的字符串，不读文件</summary>
        public static void LoadLocale(string fileName)
        {
        }
    }

    public class DesignerSettings
    {
        public event OpenSaveDialogEventHandler CustomOpenDialog;
        public event OpenSaveReportEventHandler CustomOpenReport;
        public event OpenSaveDialogEventHandler CustomSaveDialog;
        public event OpenSaveReportEventHandler CustomSaveReport;

        /// <summary>
        /// With no handlers attached nothing happens here, whereas FastReport's designer then shows
        /// its own file dialogs and loads or saves the file itself.
        /// </summary>
        internal void OnOpen(Report report)
        {
            OpenSaveDialogEventArgs dialog = new OpenSaveDialogEventArgs();
            if (CustomOpenDialog != null)
                CustomOpenDialog(this, dialog);
            if (!dialog.Cancel && CustomOpenReport != null)
                CustomOpenReport(this, new OpenSaveReportEventArgs(report, dialog.FileName));
        }

        internal void OnSave(Report report, bool saveAs)
        {
            OpenSaveDialogEventArgs dialog = new OpenSaveDialogEventArgs();
            dialog.FileName = report.FileName;
            if ((saveAs || string.IsNullOrEmpty(report.FileName)) && CustomSaveDialog != null)
                CustomSaveDialog(this, dialog);
            if (dialog.Cancel)
                return;
            report.FileName = dialog.FileName;
            if (CustomSaveReport != null)
                CustomSaveReport(this, new OpenSaveReportEventArgs(report, dialog.FileName));
        }
    }

    public static class Config
    {
        public static readonly DesignerSettings DesignerSettings = new DesignerSettings();
    }
}
