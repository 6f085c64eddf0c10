/*
 * A WinForms user control, exposed to COM through its Guid attribute and IObjectSafety, runs
 * FastReport templates in design, preview, print or PDF-export mode. Run and Export store the
 * template id and type in the shared reportTpl field, and Run also sets the WebService connection
 * values and SearchQuery. Both then call RunReport, which fetches the template text, registers a
 * DataSet under the name "PHPSources" and acts according to the mode. While RunReport is running,
 * the designer's open and save dialogs are routed to handlers that list, load and save templates
 * of the same type through WebService, and these handlers update reportTpl as they go. The
 * IObjectSafety methods report option flags only for the dispatch and persistence interfaces.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using FastReport;
using FastReport.Utils;
using FastReport.Design;
using FastReport.Design.PageDesigners;
using FastReport.Preview;
using System.ComponentModel;
using System.Runtime.InteropServices;
using FastReport.Export.Pdf;
using FastReport.Table;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using FastReport.Export;

namespace WebPrintOCX
{
    /// <summary>
    /// 报表类
    /// </summary>
    [Guid("E1B9E521-1111-4CFB-9020-6BB80435FACF")]
    public class ReportAPI : UserControl, IObjectSafety
    {
        /// <summary>
        /// 模式
        /// </summary>
        private enum mode
        {
            /// <summary>
            /// 设计
            /// </summary>
            design,
            /// <summary>
            /// 预览
            /// </summary>
            show,
            /// <summary>
            /// 打印
            /// </summary>
            print,
            /// <summary>
            /// 生成文件
            /// </summary>
            parse
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Shared by Run/Export, RunReport and the designer handlers. Id selects the stored
        /// template, where a numeric zero means none. Type scopes the same-type lists. Name and
        /// Stream hold the current template's name and its XML text.
        /// </summary>
        private WebService.ReportTemplate reportTpl;

        /// <summary>
        /// 版本号
        /// </summary>
        public String Version = WebService.VERSION;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportAPI()
        {
            InitializeComponent();
            // The locale file is looked up next to the control's own assembly, so the Chinese
            // (Simplified) .frl file must be deployed beside the DLL.
            Res.LocaleFolder = System.IO.Path.GetDirectoryName(GetType().Assembly.Location);
            Res.LoadLocale(Res.LocaleFolder + @"\" + @"Chinese (Simplified).frl");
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
            this.SuspendLayout();
            // 
            // ReportAPI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ReportAPI";
            this.Load += new System.EventHandler(this.ReportAPI_Load);
            this.ResumeLayout(false);
        }

        #region 实现ActiveX组件对IObjectSafety的调用
        #region IObjectSafety
        //ActiveX组件必须可以被IE或其他容器安全地初始化，这就需要实现IObjectSafety接口
        //这里只是简单的实现了一个安全初始化，没有做更详细的操作
        // GetInterfaceSafetyOptions和SetInterfaceSafetyOptions成员函数被调用以确定是否可以安全的使用该组件
        // 以及是否可以安全的和该组件进行交互
        // FOR_SCRIPTING标志，表明控件是否可以安全的传递给装载脚本的容器
        private bool _fSafeForScripting = true;
        // FOR_INITIALIZING标志，表明控件是否可以通过IPersistPropertyBag、IPersistStreamInit和IPersistStorage安全地初始化
        private bool _fSafeForInitializing = true;

        // IIDs接口说明的字符串形式
        private const string _IID_IDispatch = "{00020400-0000-0000-C000-000000000046}";
        private const string _IID_IDispatchEx = "{A6EF9860-C720-11D0-9337-00A0C90DCAA9}";
        private const string _IID_IPersistStorage = "{0000010A-0000-0000-C000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-C000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";

        // 表明安全性选项的常数
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 1;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 2;

        //返回调用的结果，如果没有错误都返回S_OK 0
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        //COM规定，接口方法须返回一个HRESULT型的值
        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int retval = E_FAIL;
            // Guid.ToString("B") gives braces and lowercase hex, so it is upper-cased to match the
            // constant strings exactly; without that, no case would ever match.
            string iid = riid.ToString("B").ToUpper();
            // Both flags are reported as supported for every IID, including the ones that end in
            // E_NOINTERFACE.
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;

            switch (iid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    retval = S_OK;
                    // Dispatch interfaces get only the caller flag, and only while
                    // _fSafeForScripting is true; otherwise the enabled options are 0.
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    retval = S_OK;
                    // Persistence interfaces get only the data flag, and only while
                    // _fSafeForInitializing is true.
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    retval = E_NOINTERFACE;
                    break;
            }

            return retval;
        }
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int retval = E_FAIL;
            string iid = riid.ToString("B").ToUpper();

            switch (iid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    // Only the bits selected by the mask are compared, and they must equal the
                    // caller flag exactly. For example, mask 3 and options 1 give 1, so the result
                    // is S_OK; mask 3 and options 3 give 3, so the result stays E_FAIL.
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && _fSafeForScripting == true)
                        retval = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    // Same rule for persistence interfaces, with the data flag (2) as the only
                    // accepted value.
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && _fSafeForInitializing == true)
                        retval = S_OK;
                    break;
                default:
                    retval = E_NOINTERFACE;
                    break;
            }
            return retval;
        }
        #endregion //IObjectSafety
        #endregion //实现ActiveX组件对IObjectSafety的调用

        #region 私有方法
        private void WireupDesignerEvents()
        {
            // Config.DesignerSettings is FastReport's global configuration, so these handlers
            // serve any designer opened while they are attached, not just this report. RunReport
            // attaches them only for the length of one run.
            Config.DesignerSettings.CustomOpenDialog += new OpenSaveDialogEventHandler(DesignerSettings_CustomOpenDialog);
            Config.DesignerSettings.CustomOpenReport += new OpenSaveReportEventHandler(DesignerSettings_CustomOpenReport);
            Config.DesignerSettings.CustomSaveDialog += new OpenSaveDialogEventHandler(DesignerSettings_CustomSaveDialog);
            Config.DesignerSettings.CustomSaveReport += new OpenSaveReportEventHandler(DesignerSettings_CustomSaveReport);
        }

        private void WireoffDesignerEvents()
        {
            Config.DesignerSettings.CustomOpenDialog -= new OpenSaveDialogEventHandler(DesignerSettings_CustomOpenDialog);
            Config.DesignerSettings.CustomOpenReport -= new OpenSaveReportEventHandler(DesignerSettings_CustomOpenReport);
            Config.DesignerSettings.CustomSaveDialog -= new OpenSaveDialogEventHandler(DesignerSettings_CustomSaveDialog);
            Config.DesignerSettings.CustomSaveReport -= new OpenSaveReportEventHandler(DesignerSettings_CustomSaveReport);
        }

 
        /// <summary>
        /// 根据模式生成运行结果
        /// </summary>
        private string RunReport(mode currentMode, String fileType = "", String xmlSources="")
        {
            string result = "";
            // Clearing Name and Stream means a run with Id 0 never loads the previous run's
            // template text.
            reportTpl.Name = "";
            reportTpl.Stream = "";
            using (Report report = new Report())
            {
                // 上次运行出错时留下的事件先卸下，免得重复
                WireoffDesignerEvents();
                WireupDesignerEvents();
                // When a template inherits from a base report, FastReport raises LoadBaseReport,
                // and report_LoadBaseReport supplies the base from the same-type list.
                report.LoadBaseReport += new CustomLoadEventHandler(report_LoadBaseReport);

                // A null Id converts to 0, so no template is loaded and design mode starts blank.
                // A non-numeric Id makes Convert.ToInt32 throw before anything is loaded.
                if (Convert.ToInt32(reportTpl.Id) != 0)
                {
                    WebService.ReportTemplate tpl = WebService.GetReportById(reportTpl.Id);
                    reportTpl.Stream = tpl.Stream;
                    reportTpl.Name = tpl.Name;
                    OpenReport(report, reportTpl.Name);
                }

                DataSet final;
                // XML passed in by Export takes precedence. Run always passes "", so its data
                // comes from WebService.GetSources with the template type and SearchQuery.
                if (xmlSources != null && xmlSources.Length > 0)
                {
                    final = Tools.XmlStringToDataSet(xmlSources);
                }
                else
                {
                    SourcePackage pkg = WebService.GetSources(reportTpl.Type, SearchQuery, false);
                    final = pkg.Data;
                }
                // Templates must refer to their data under the registered name "PHPSources".
                report.RegisterData(final, "PHPSources");

                string resultFile = null;
                switch (currentMode)
                {
                    case mode.design:
                        report.Design();
                        result =  "";
                        break;
                    case mode.print:
                        // Turning ShowDialog off sends the job to print without the printer
                        // dialog, and PrintedCall is made only after Print returns.
                        report.PrintSettings.ShowDialog = false;
                        report.Print();
                        WebService.PrintedCall();
                        result = "";
                        break;
                    case mode.show:
                        report.Show();
                        break;
                    case mode.parse:
                        // Only "pdf" produces a file. Any other fileType leaves resultFile null,
                        // so the method returns "".
                        switch (fileType)
                        {
                            case "pdf":
                                report.Prepare();
                                PDFExport pdf = new PDFExport();
                                // The file name has no folder, so the PDF is written to the
                                // process's current directory and removed again below.
                                resultFile = Tools.GetGUIDString() + ".pdf";
                                report.Export(pdf, resultFile);
                                break;
                        }
                        if (resultFile != null)
                            result = Convert.ToBase64String(Tools.getBinaryFile(resultFile).ToArray());
                        break;
                }

                if (resultFile != null)
                    System.IO.File.Delete(resultFile);

                report.Dispose();
                // Detaching here keeps later designers in the process from calling back into this
                // control.
                WireoffDesignerEvents();
            }
            return result;
        }

        /// <summary>
        /// Every same-type template whose Name equals the requested file name is loaded in turn, so
        /// with duplicate names the last match wins, and with no match nothing is loaded. The Data
        /// column is Base64; it is decoded to text and then re-encoded as UTF-8 bytes for Load.
        /// </summary>
        void report_LoadBaseReport(object sender, CustomLoadEventArgs e)
        {
            // 基础报表：同类型模板中与之同名的那个
            foreach (DataRow row in WebService.GetReportsOfSameTypeByTpl(reportTpl.Type, reportTpl.Id).Rows)
            {
                if ((String)row["Name"] == e.FileName)
                    e.Report.Load(new MemoryStream(Encoding.UTF8.GetBytes(Tools.Base64Decode((String)row["Data"]))));
            }
        }

        void DesignerSettings_CustomOpenDialog(object sender, OpenSaveDialogEventArgs e)
        {
            using (OpenDialog dlg = new OpenDialog())
            {
                DataTable sameType = WebService.GetReportsOfSameTypeByTpl(reportTpl.Type, reportTpl.Id);
                // The dialog gets a copy of the table, while the lookup below uses the original
                // rows.
                dlg.ReportsTable = sameType.Copy();

                bool cancel = (dlg.ShowDialog() != DialogResult.OK);
                if (cancel)
                {
                    e.Cancel = cancel;
                    return;
                }

                // The chosen name is mapped back to its row to pick up Id and template text. If no
                // row matches, Id and Stream keep their earlier values while Name still changes.
                foreach (DataRow row in sameType.Rows)
                {
                    if ((String)row["Name"] == dlg.ReportName)
                    {
                        reportTpl.Id = (String)row["Id"];
                        reportTpl.Stream = Tools.Base64Decode((String)row["Data"]);
                        break;
                    }
                }

                e.Cancel = cancel;

                reportTpl.Name = dlg.ReportName;
                // FastReport passes this FileName on to CustomOpenReport, which loads the Stream
                // set just above.
                e.FileName = dlg.ReportName;
            }
        }

        void DesignerSettings_CustomOpenReport(object sender, OpenSaveReportEventArgs e)
        {
            // OpenReport loads from reportTpl.Stream, which the open-dialog handler filled just
            // before this event.
            OpenReport(e.Report, e.FileName);
        }

        void DesignerSettings_CustomSaveDialog(object sender, OpenSaveDialogEventArgs e)
        {
            using (SaveDialog dlg = new SaveDialog())
            {
                e.Cancel = (dlg.ShowDialog() != DialogResult.OK);
                if (e.Cancel)
                    return;
                e.FileName = dlg.ReportName;
                reportTpl.Name = dlg.ReportName;
                // Id is reset to "0", so a template saved through this dialog reaches SaveTpl with
                // Id "0" and the new name.
                reportTpl.Id = "0";
            }
        }

        void DesignerSettings_CustomSaveReport(object sender, OpenSaveReportEventArgs e)
        {
            if (!SaveReport(e.Report, e.FileName))
                MessageBox.Show("报表模板保存失败！");
        }

        /// <summary>
        /// The template text is encoded as UTF-8 into a memory stream and loaded. FileName is taken
        /// from reportTpl.Name, not from the reportName argument.
        /// </summary>
        private void OpenReport(Report report, string reportName)
        {
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(reportTpl.Stream);
            MemoryStream stream = new MemoryStream(byteArray);
            report.FileName = reportTpl.Name;
            report.Load(stream);
        }

        private bool SaveReport(Report report, string reportName)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                report.Save(stream);
                // Save leaves the stream positioned at its end, so without rewinding ReadToEnd
                // would return an empty string.
                stream.Position = 0;
                var reader = new StreamReader(stream);
                var content = reader.ReadToEnd();
                reportTpl.Name = reportName;
                reportTpl.Stream = content;
                // Name and text are written into reportTpl before SaveTpl is called. SaveTpl's
                // result is returned, and false makes the caller show a failure message.
                return WebService.SaveTpl(reportTpl);
            }
        }

        #endregion 私有方法

        //string rId 报表配置的ID
        //string rType 报表的分类
        //string searchQuery 查询条件，如果是预览或打印需要提供这个值
        public void Run(int type, String rId, String rType, String searchQuery, String baseUrl="", String cookie="", String platform="", String printCallUrl ="")
        {
            // Type 0 selects design and 1 selects preview. Any value above 2 returns without doing
            // anything, while 2 and any negative value fall through to print.
            if (type > 2)
            {
                return;
            }
            // These are set on WebService before any fetch, so the calls made inside RunReport use
            // them.
            WebService.BaseURL = baseUrl;
            WebService.Cookies = cookie;
            WebService.Platform = platform;
            WebService.CallURL = printCallUrl;

            reportTpl.Id = rId;
            reportTpl.Type = rType;
            // SearchQuery is read only in RunReport's GetSources call. Export does not set it, so
            // an Export without rSources reuses the query from the last Run.
            SearchQuery = searchQuery;
            mode mode;

            switch (type)
            {
                case 1:
                    mode = mode.show;
                    break;
                case 0:
                    mode = mode.design;
                    break;
                default:
                    mode = mode.print;
                    break;
            }

            // Run throws away RunReport's result, since only the parse mode yields one.
            RunReport(mode,"","");
        }

        public string Export(String rId, String rType, String rSources, String fileType="pdf")
        {
            reportTpl.Id = rId;
            reportTpl.Type = rType;

            // Returns the PDF as Base64, or "" for any fileType other than "pdf". An empty or null
            // rSources makes the data come from WebService instead.
            return RunReport(mode.parse, fileType, rSources);
        }

        private String SearchQuery;

        private void ReportAPI_Load(object sender, EventArgs e)
        {
            
        }

    }
}
