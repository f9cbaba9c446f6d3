/*
 * Delegate type for the Recvsms event: sender number and text as strings, then the receive time as
 * six shorts from year to second.
 */
namespace WelmeVel {
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _DDraravoSmsGwEvents_RecvsmsEventHandler(
        [MarshalAs(UnmanagedType.BStr)] string strPhoneNumber,
        [MarshalAs(UnmanagedType.BStr)] string strSmsContent,
        short nYear,
        short nMonth,
        short nDay,
        short nHour,
        short nMinute,
        short nSecond);
}
