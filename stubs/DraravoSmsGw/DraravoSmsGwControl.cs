// Stand-in for the DraravoSmsGw SMS gateway ActiveX control, which cannot be had here (no COM, no
// GSM modem). It is a managed class that answers _DDraravoSmsGw as a simulated modem and hands out
// a connection point for _DDraravoSmsGwEvents, through which it raises the control's events.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using WelmeVel;

namespace DraravoSmsGwStandIn
{
    public class DraravoSmsGwControl : _DDraravoSmsGw, IConnectionPointContainer
    {
        readonly EventConnectionPoint point;
        string comName = "", serverNumber = "";
        int comRate, modemType;
        short sendRate;
        bool connected, sendFlag = true, recvFlag = true;

        public DraravoSmsGwControl() { point = new EventConnectionPoint(this); }

        /// <summary>The connection point's sinks, for the events this control raises.</summary>
        public IEnumerable<_DDraravoSmsGwEvents> Sinks { get { return new List<_DDraravoSmsGwEvents>(point.Sinks.Values); } }

        public int ConnectModem(string strComName, int nComRate, int nSoftID)
        {
            if (connected || string.IsNullOrEmpty(strComName)) return 0;
            comName = strComName;
            comRate = nComRate;
            connected = true;
            foreach (var sink in Sinks) sink.ConnectStatus(1);
            return 1;
        }

        public int DisconnectModem()
        {
            if (!connected) return 0;
            connected = false;
            foreach (var sink in Sinks) sink.ConnectStatus(0);
            return 1;
        }

        public int SendSms(string strPhoneNumber, string strSmsContent, int nSmsIndex)
        {
            if (!connected || !sendFlag) return 0;
            string sent = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            foreach (var sink in Sinks) sink.SendSmsResult(1, nSmsIndex, strPhoneNumber, strSmsContent);
            foreach (var sink in Sinks) sink.SendReport(strPhoneNumber, sent, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return 1;
        }

        public int SendSignifySms(string strPhoneNumber, string strSmsContent, int nSmsIndex)
        {
            return SendSms(strPhoneNumber, strSmsContent, nSmsIndex);
        }

        /// <summary>The host's side of the modem: an SMS arrives from the network.</summary>
        public bool ReceiveSms(string strPhoneNumber, string strSmsContent, DateTime time)
        {
            if (!connected || !recvFlag) return false;
            foreach (var sink in Sinks)
                sink.Recvsms(strPhoneNumber, strSmsContent, (short)time.Year, (short)time.Month, (short)time.Day, (short)time.Hour, (short)time.Minute, (short)time.Second);
            return true;
        }

        public int SetSendFlag(bool bSendFlag) { sendFlag = bSendFlag; return 1; }
        public int SetRecvFlag(bool bRecvFlag) { recvFlag = bRecvFlag; return 1; }
        public bool GetSendFlag() { return sendFlag; }
        public bool GetRecvFlag() { return recvFlag; }
        public bool IsConnected() { return connected; }
        public bool IsFreeStatus() { return connected; }
        public int IsConnecting() { return 0; }
        public int SetModemType(short nType) { modemType = nType; return 1; }
        public int GetModemType() { return modemType; }
        public void SetSmsServerNumber(string strNumber) { serverNumber = strNumber; }
        public void SetSendRate(short nSendFreeTime) { sendRate = nSendFreeTime; }
        public int GetSendRate() { return sendRate; }
        public string GetConnectComName() { return connected ? comName : ""; }
        public string GetCommName() { return comName; }
        public int GetCommRate() { return comRate; }
        public int GetTaskCount() { return 0; }
        public void AboutBox() { }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }

        /// <summary>
        /// Hands out the connection point as a COM object, as the real control does, so that the
        /// caller's Marshal.ReleaseComObject works on it.
        /// </summary>
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_DDraravoSmsGwEvents).GUID) throw new COMException("CONNECT_E_NOCONNECTION", unchecked((int)0x80040200));
            ppCP = (IConnectionPoint)Marshal.GetTypedObjectForIUnknown(Marshal.GetIUnknownForObject(point), typeof(ConnectionPointObject));
        }

        [ComImport, Guid("775C6DB5-8FB2-4E70-B379-D8F1C84DF051")]
        class ConnectionPointObject { }

        class EventConnectionPoint : IConnectionPoint
        {
            internal readonly Dictionary<int, _DDraravoSmsGwEvents> Sinks = new Dictionary<int, _DDraravoSmsGwEvents>();
            readonly IConnectionPointContainer container;
            int lastCookie;

            internal EventConnectionPoint(IConnectionPointContainer container) { this.container = container; }

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                pdwCookie = ++lastCookie;
                // A sink that does not implement _DDraravoSmsGwEvents makes this cast throw
                // InvalidCastException, where a COM connection point answers
                // CONNECT_E_CANNOTCONNECT.
                Sinks.Add(pdwCookie, (_DDraravoSmsGwEvents)pUnkSink);
            }

            public void Unadvise(int dwCookie)
            {
                if (!Sinks.Remove(dwCookie)) throw new COMException("CONNECT_E_NOCONNECTION", unchecked((int)0x80040200));
            }

            public void GetConnectionInterface(out Guid pIID) { pIID = typeof(_DDraravoSmsGwEvents).GUID; }
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { ppCPC = container; }
            public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
        }
    }
}
