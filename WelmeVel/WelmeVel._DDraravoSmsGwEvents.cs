/*
 * Declares the interface the control calls back on. Each method is one notification, sent by its
 * id to the sink that implements it, which passes it on as the matching event.
 */
namespace WelmeVel {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("C017849C-06E3-4B6C-B5E2-7A5E9446A91F"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DDraravoSmsGwEvents {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ConnectStatus(int nStatus);
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SendSmsResult(short nResult, int nIndex, [MarshalAs(UnmanagedType.BStr)] string strPhoneNumber, [MarshalAs(UnmanagedType.BStr)] string strSmsContent);
        /// <summary>
        /// The receive time arrives split into six shorts, in order from year to second, so a
        /// DateTime can be built from them in the order given.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Recvsms([MarshalAs(UnmanagedType.BStr)] string strPhoneNumber, [MarshalAs(UnmanagedType.BStr)] string strSmsContent, short nYear, short nMonth, short nDay, short nHour, short nMinute, short nSecond);
        /// <summary>
        /// Unlike Recvsms, both times arrive as strings whose format this interface does not fix.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SendReport([MarshalAs(UnmanagedType.BStr)] string strSendNumber, [MarshalAs(UnmanagedType.BStr)] string strSendTime, [MarshalAs(UnmanagedType.BStr)] string strRecvTime);
    }
}
