/*
 * Declares the dispatch interface the control implements, with the same members and ids as
 * DraravoSmsGwClass, so calls made through either reach the same control methods. Because the
 * interface is IDispatch-only, each call passes its DispId to IDispatch.Invoke with the arguments
 * packed as variants. The ids, not the order of the members, decide which method runs, so
 * reordering is harmless but renumbering is not.
 */
namespace WelmeVel {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// FHidden keeps the interface out of type-library browsers, and FDispatchable marks it as
    /// reachable through IDispatch.
    /// </summary>
    [ComImport, Guid("A243F649-BC04-442A-8FEF-90B84E6F0B87"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DDraravoSmsGw {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int DisconnectModem();
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int SendSms([MarshalAs(UnmanagedType.BStr)] string strPhoneNumber, [MarshalAs(UnmanagedType.BStr)] string strSmsContent, int nSmsIndex);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int SetSendFlag(bool bSendFlag);
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int SetRecvFlag(bool bRecvFlag);
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool GetSendFlag();
        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool GetRecvFlag();
        [DispId(7)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool IsConnected();
        [DispId(8)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool IsFreeStatus();
        [DispId(9)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int ConnectModem([MarshalAs(UnmanagedType.BStr)] string strComName, int nComRate, int nSoftID);
        /// <summary>
        /// Unlike IsConnected, this returns an int rather than a bool, so callers compare the
        /// number instead of testing it as true or false.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int IsConnecting();
        [DispId(11)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int SetModemType(short nType);
        /// <summary>
        /// Both of these setters return nothing, so unlike the int-returning Set methods they give
        /// the caller no status back.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetSmsServerNumber([MarshalAs(UnmanagedType.BStr)] string strNumber);
        [DispId(13)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetSendRate(short nSendFreeTime);
        [DispId(14)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetConnectComName();
        [DispId(15)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetTaskCount();
        /// <summary>
        /// 0x10 is 16, the same id the class gives SendSignifySms. Ids 0x11 to 0x13 are 17 to 19
        /// and line up with GetCommName, GetCommRate and GetModemType there, so the hex and decimal
        /// spellings name the same methods.
        /// </summary>
        [DispId(0x10)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int SendSignifySms([MarshalAs(UnmanagedType.BStr)] string strPhoneNumber, [MarshalAs(UnmanagedType.BStr)] string strSmsContent, int nSmsIndex);
        [DispId(0x11)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCommName();
        [DispId(0x12)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetCommRate();
        [DispId(0x13)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetModemType();
        [DispId(20)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetSendRate();
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AboutBox();
    }
}
