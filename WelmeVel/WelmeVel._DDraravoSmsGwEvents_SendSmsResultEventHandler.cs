/*
 * Delegate type for the SendSmsResult event: a short result, an int index, then phone number and
 * content.
 */
namespace WelmeVel {
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _DDraravoSmsGwEvents_SendSmsResultEventHandler(short nResult, int nIndex, [MarshalAs(UnmanagedType.BStr)] string strPhoneNumber, [MarshalAs(UnmanagedType.BStr)] string strSmsContent);
}
