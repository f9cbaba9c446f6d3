/*
 * Gives managed code a COM control whose members connect and disconnect a modem and send and
 * receive SMS. Constructing the class creates the COM object named by its Guid. Each method call
 * is sent to that object by its dispatch id. The object's outgoing calls surface here as the four
 * events. This class enforces no call order itself, so any rule about connecting before sending is
 * not checked on the managed side.
 */
namespace WelmeVel {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// ComImport with this Guid means new DraravoSmsGwClass() asks COM for the object with that
    /// class id. ClassInterfaceType.None exposes no generated class interface, so COM callers see
    /// only the listed interfaces. ComSourceInterfaces names the interface whose outgoing calls
    /// feed the events, and its list ends in two null characters as that attribute's string format
    /// requires.
    /// </summary>
    [ComImport, ComSourceInterfaces("WelmeVel._DDraravoSmsGwEvents\0\0"), Guid("9B73BE22-7265-4F7E-8330-E09149049EF5"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class DraravoSmsGwClass : _DDraravoSmsGw, DraravoSmsGw, _DDraravoSmsGwEvents_Event {
        /// <summary>
        /// Each member takes the DispId of the matching _DDraravoSmsGw member, and the call is
        /// bound through that id. A changed id would call a different method on the control.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int DisconnectModem();
        /// <summary>
        /// nSmsIndex is passed through as an int. The SendSmsResult event later hands back an int
        /// index beside a phone number and content, which is the same shape as these three
        /// arguments.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int SendSms([MarshalAs(UnmanagedType.BStr)] string strPhoneNumber, [MarshalAs(UnmanagedType.BStr)] string strSmsContent, int nSmsIndex);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int SetSendFlag(bool bSendFlag);
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int SetRecvFlag(bool bRecvFlag);
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  bool GetSendFlag();
        [DispId(6)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  bool GetRecvFlag();
        [DispId(7)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  bool IsConnected();
        [DispId(8)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  bool IsFreeStatus();
        [DispId(9)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int ConnectModem([MarshalAs(UnmanagedType.BStr)] string strComName, int nComRate, int nSoftID);
        [DispId(10)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int IsConnecting();
        /// <summary>
        /// Takes a 16-bit value while GetModemType returns an int, so only types from -32768 to
        /// 32767 can be set through here.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int SetModemType(short nType);
        [DispId(12)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetSmsServerNumber([MarshalAs(UnmanagedType.BStr)] string strNumber);
        /// <summary>
        /// As with the modem type, the value goes in as a short and comes back from GetSendRate as
        /// an int. An unchecked cast of 40000 would arrive as -25536.
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetSendRate(short nSendFreeTime);
        /// <summary>
        /// The returned BSTR is converted by the interop marshaler into a managed string.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern  string GetConnectComName();
        [DispId(15)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int GetTaskCount();
        [DispId(16)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int SendSignifySms([MarshalAs(UnmanagedType.BStr)] string strPhoneNumber, [MarshalAs(UnmanagedType.BStr)] string strSmsContent, int nSmsIndex);
        [DispId(17)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern  string GetCommName();
        [DispId(18)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int GetCommRate();
        [DispId(19)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int GetModemType();
        [DispId(20)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  int GetSendRate();
        /// <summary>
        /// -552 is the standard OLE dispatch id for a control's about box, not a position in this
        /// control's own numbering.
        /// </summary>
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();
        /// <summary>
        /// Each extern event has no managed body. The runtime's COM interop ties it to the
        /// _DDraravoSmsGwEvents method with the same name and parameters.
        /// </summary>
        public virtual extern event _DDraravoSmsGwEvents_ConnectStatusEventHandler ConnectStatus;
        public virtual extern event _DDraravoSmsGwEvents_SendSmsResultEventHandler SendSmsResult;
        public virtual extern event _DDraravoSmsGwEvents_RecvsmsEventHandler Recvsms;
        public virtual extern event _DDraravoSmsGwEvents_SendReportEventHandler SendReport;
    }
}
