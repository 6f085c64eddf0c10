/*
 * Declares the COM IObjectSafety interface so the control can report and accept its
 * safety-for-scripting options when hosted; both methods return HRESULT codes as plain ints.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WebPrintOCX
{
    // 设置控件安全
    [ComImport, Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as the int result instead of turning failure codes into
        /// exceptions.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref System.Guid riid, [MarshalAs(UnmanagedType.U4)] ref int pdwSupportedOptions, [MarshalAs(UnmanagedType.U4)] ref int pdwEnabledOptions);
        [PreserveSig]
        int SetInterfaceSafetyOptions(ref System.Guid riid, [MarshalAs(UnmanagedType.U4)] int dwOptionSetMask, [MarshalAs(UnmanagedType.U4)] int dwEnabledOptions);
    }
}
