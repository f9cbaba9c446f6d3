namespace WelmeVel {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The managed events of _DDraravoSmsGwEvents; the runtime finds the provider that carries
    /// them through the ComEventInterface attribute.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(_DDraravoSmsGwEvents), typeof(_DDraravoSmsGwEvents_EventProvider))]
    public interface _DDraravoSmsGwEvents_Event {
        event _DDraravoSmsGwEvents_ConnectStatusEventHandler ConnectStatus;
        event _DDraravoSmsGwEvents_SendSmsResultEventHandler SendSmsResult;
        event _DDraravoSmsGwEvents_RecvsmsEventHandler Recvsms;
        event _DDraravoSmsGwEvents_SendReportEventHandler SendReport;
    }
}
