/*
 * Delegate type for the SendReport event, taking a number and two times, all as strings.
 */
namespace WelmeVel {
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _DDraravoSmsGwEvents_SendReportEventHandler(
        [MarshalAs(UnmanagedType.BStr)] string strSendNumber,
        [MarshalAs(UnmanagedType.BStr)] string strSendTime,
        [MarshalAs(UnmanagedType.BStr)] string strRecvTime);
}
