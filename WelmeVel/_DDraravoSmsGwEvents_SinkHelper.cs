/*
 * Forwards each callback from the control to a single delegate field. When a call arrives, the
 * matching field is checked. If a delegate is stored, it runs with the same arguments; if the
 * field is null, the call is dropped.
 */
namespace WelmeVel {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Receives the control's outgoing calls through the _DDraravoSmsGwEvents dispatch interface
    /// and forwards each one to the delegate stored for it.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _DDraravoSmsGwEvents_SinkHelper : _DDraravoSmsGwEvents {
        /// <summary>
        /// These fields are public so whatever registers this sink can set, combine or clear them
        /// directly. Replacing a field swaps the handler without any COM call.
        /// </summary>
        public _DDraravoSmsGwEvents_ConnectStatusEventHandler m_ConnectStatusDelegate;
        public _DDraravoSmsGwEvents_SendSmsResultEventHandler m_SendSmsResultDelegate;
        public _DDraravoSmsGwEvents_RecvsmsEventHandler m_RecvsmsDelegate;
        public _DDraravoSmsGwEvents_SendReportEventHandler m_SendReportDelegate;
        /// <summary>
        /// Starts at zero and is never read or changed anywhere else in this class.
        /// </summary>
        public int m_dwCookie;

        

        /// <summary>
        /// With no handler stored, the notification is ignored rather than raising an exception, so
        /// an event nobody subscribed to passes silently.
        /// </summary>
        public void ConnectStatus(int nStatus) {
            if (this.m_ConnectStatusDelegate != null) {
                this.m_ConnectStatusDelegate(nStatus);
                return;
            }
        }

        public void SendSmsResult(short nResult, int nIndex, string strPhoneNumber, string strSmsContent) {
            if (this.m_SendSmsResultDelegate != null) {
                this.m_SendSmsResultDelegate(nResult, nIndex, strPhoneNumber, strSmsContent);
                return;
            }
        }

        public void Recvsms(string strPhoneNumber, string strSmsContent, short nYear, short nMonth, short nDay, short nHour, short nMinute, short nSecond) {
            if (this.m_RecvsmsDelegate != null) {
                this.m_RecvsmsDelegate(strPhoneNumber, strSmsContent, nYear, nMonth, nDay, nHour, nMinute, nSecond);
                return;
            }
        }

        public void SendReport(string strSendNumber, string strSendTime, string strRecvTime) {
            if (this.m_SendReportDelegate != null) {
                this.m_SendReportDelegate(strSendNumber, strSendTime, strRecvTime);
                return;
            }
        }

        /// <summary>
        /// The constructor is internal, so only this assembly creates sinks. All four handlers
        /// start null and the cookie starts at zero, so every callback is ignored until a field is
        /// set.
        /// </summary>
        internal _DDraravoSmsGwEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_ConnectStatusDelegate = null;
            this.m_SendSmsResultDelegate = null;
            this.m_RecvsmsDelegate = null;
            this.m_SendReportDelegate = null;
        }
    }
}
