// Does the host's part that COM and the CLR do on Windows: makes the control where CoCreateInstance
// would (here the stand-in in stubs/DraravoSmsGw) and the event provider that the event interface's
// ComEventInterface attribute names, then drives the control through _DDraravoSmsGw.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using DraravoSmsGwStandIn;
using WelmeVel;

class Program
{
    static void Main()
    {
        DraravoSmsGwControl control = new DraravoSmsGwControl();
        _DDraravoSmsGw gateway = control;
        // The provider type comes from the ComEventInterface attribute on the event interface,
        // which names _DDraravoSmsGwEvents_EventProvider.
        Type providerType = typeof(_DDraravoSmsGwEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
        // The provider class is internal, so its constructor is reached with NonPublic binding.
        // The control goes in as the one argument because it is the IConnectionPointContainer that
        // hands out the connection point the provider later releases.
        _DDraravoSmsGwEvents_Event events = (_DDraravoSmsGwEvents_Event)Activator.CreateInstance(providerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { control }, null);

        _DDraravoSmsGwEvents_ConnectStatusEventHandler onStatus = s => Console.WriteLine("ConnectStatus: " + s);
        _DDraravoSmsGwEvents_SendSmsResultEventHandler onResult = (r, i, p, c) => Console.WriteLine("SendSmsResult: result " + r + ", index " + i + ", " + p + ", " + c);
        _DDraravoSmsGwEvents_RecvsmsEventHandler onRecv = (p, c, y, mo, d, h, mi, s) => Console.WriteLine("Recvsms: " + p + ", " + c + ", " + new DateTime(y, mo, d, h, mi, s).ToString("yyyy-MM-dd HH:mm:ss"));
        _DDraravoSmsGwEvents_SendReportEventHandler onReport = (n, st, rt) => Console.WriteLine("SendReport: " + n + ", sent " + st + ", received " + rt);
        // Handlers go on before ConnectModem because the control raises each event only to the
        // sinks advised at the moment of the call. A later subscriber would miss ConnectStatus(1).
        events.ConnectStatus += onStatus;
        events.SendSmsResult += onResult;
        events.Recvsms += onRecv;
        events.SendReport += onReport;

        Console.WriteLine("ConnectModem: " + gateway.ConnectModem("COM3", 9600, 0));
        Console.WriteLine("Connected to " + gateway.GetConnectComName() + " at " + gateway.GetCommRate() + ", send flag " + gateway.GetSendFlag() + ", receive flag " + gateway.GetRecvFlag());
        // Returns 1 and raises SendSmsResult, then SendReport. It returns 0 with no events when
        // the modem is not connected or SetSendFlag(false) was called.
        Console.WriteLine("SendSms: " + gateway.SendSms("13800000001", "Hello", 1));
        Console.WriteLine("SendSignifySms: " + gateway.SendSignifySms("13800000002", "Notice", 2));
        control.ReceiveSms("13800000003", "Reply", new DateTime(2026, 12, 13, 9, 30, 0));
        // Called while the handlers are still attached, so ConnectStatus(0) is printed.
        Console.WriteLine("DisconnectModem: " + gateway.DisconnectModem());

        // Each removal passes the same delegate instance that was added, which is why the handlers
        // are held in locals.
        events.ConnectStatus -= onStatus;
        events.SendSmsResult -= onResult;
        events.Recvsms -= onRecv;
        events.SendReport -= onReport;
        ((IDisposable)events).Dispose();
    }
}
