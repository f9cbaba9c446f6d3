using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DraravoSmsGwStandIn;
using WelmeVel;
using Xunit;

public class WelmeVelTests : IDisposable
{
    readonly DraravoSmsGwControl control = new DraravoSmsGwControl();
    readonly _DDraravoSmsGwEvents_Event events;
    readonly List<string> seen = new List<string>();

    public WelmeVelTests()
    {
        // What the runtime does for a DraravoSmsGw's events: the provider named by the attribute.
        Type providerType = typeof(_DDraravoSmsGwEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
        // The provider gets the control as its only constructor argument, and NonPublic is
        // included so a non-public constructor is also found.
        events = (_DDraravoSmsGwEvents_Event)Activator.CreateInstance(providerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { control }, null);
    }

    // A connection point left held when the run ends crashes Mono's shutdown.
    public void Dispose()
    {
        ((IDisposable)events).Dispose();
    }

    [Fact]
    public void DrivesTheModemAndReportsEachSendWithTheCallersIndex()
    {
        _DDraravoSmsGw gateway = control;
        events.SendSmsResult += (r, i, p, c) => seen.Add(r + " " + i + " " + p + " " + c);
        // Before ConnectModem, sending returns 0 and raises no result, which is why the final list
        // holds only two entries.
        Assert.Equal(0, gateway.SendSms("139", "early", 1));
        Assert.Equal(1, gateway.ConnectModem("COM3", 9600, 0));
        Assert.True(gateway.IsConnected());
        Assert.Equal("COM3", gateway.GetConnectComName());
        Assert.Equal(9600, gateway.GetCommRate());
        Assert.True(gateway.GetSendFlag());
        // The caller's index 7 comes back as the second field of the result, giving "1 7 139
        // hello".
        Assert.Equal(1, gateway.SendSms("139", "hello", 7));
        Assert.Equal(1, gateway.SendSignifySms("138", "notice", 8));
        gateway.SetSendFlag(false);
        Assert.False(gateway.GetSendFlag());
        // With the send flag cleared, sending returns 0 and raises no result even while connected.
        Assert.Equal(0, gateway.SendSms("137", "off", 9));
        Assert.Equal(1, gateway.DisconnectModem());
        Assert.False(gateway.IsConnected());
        Assert.Equal(new[] { "1 7 139 hello", "1 8 138 notice" }, seen);
    }

    [Fact]
    public void EachEventReachesItsHandlerWithItsArguments()
    {
        events.ConnectStatus += s => seen.Add("status " + s);
        events.SendSmsResult += (r, i, p, c) => seen.Add("result " + i + " " + c);
        // The date parts are joined as plain integers, so 9 May reads "2026-5-9" with no zero
        // padding.
        events.Recvsms += (p, c, y, mo, d, h, mi, s) => seen.Add("recv " + p + " " + c + " " + y + "-" + mo + "-" + d + " " + h + ":" + mi + ":" + s);
        events.SendReport += (n, st, rt) => seen.Add("report " + n);
        control.ConnectModem("COM1", 115200, 0);
        control.SendSms("139", "hi", 3);
        control.ReceiveSms("136", "back", new DateTime(2026, 5, 9, 8, 7, 6));
        control.DisconnectModem();
        // One send raises a result carrying the index and text, then a report carrying the phone
        // number.
        Assert.Equal(new[] { "status 1", "result 3 hi", "report 139", "recv 136 back 2026-5-9 8:7:6", "status 0" }, seen);
    }

    [Fact]
    public void RemovingOneOfTwoHandlersStopsOnlyThatOne()
    {
        _DDraravoSmsGwEvents_ConnectStatusEventHandler first = s => seen.Add("first " + s);
        _DDraravoSmsGwEvents_ConnectStatusEventHandler second = s => seen.Add("second " + s);
        events.ConnectStatus += first;
        events.ConnectStatus += second;
        events.ConnectStatus -= first;
        control.ConnectModem("COM1", 9600, 0);
        Assert.Equal(new[] { "second 1" }, seen);
    }

    [Fact]
    public void RemovingTheLastHandlerReleasesTheConnectionPointAndALaterAddFindsItAgain()
    {
        _DDraravoSmsGwEvents_ConnectStatusEventHandler handler = s => seen.Add("status " + s);
        // Removing a handler before any was added is tolerated.
        events.ConnectStatus -= handler;
        events.ConnectStatus += handler;
        events.ConnectStatus -= handler;
        // Removing the last handler leaves the control with no sinks, so the next add must find
        // the connection point again.
        Assert.Empty(control.Sinks);
        events.ConnectStatus += handler;
        control.ConnectModem("COM1", 9600, 0);
        Assert.Equal(new[] { "status 1" }, seen);
    }

    [Fact]
    public void RemovingAHandlerThatWasNeverAddedChangesNothing()
    {
        events.ConnectStatus += s => seen.Add("kept " + s);
        // Each lambda is a new delegate that equals no added handler, so these removals match
        // nothing.
        events.ConnectStatus -= s => seen.Add("never added");
        events.SendReport -= (n, st, rt) => seen.Add("never added");
        control.ConnectModem("COM1", 9600, 0);
        Assert.Equal(new[] { "kept 1" }, seen);
    }

    [Fact]
    public void DisposeUnadvisesEverySink()
    {
        events.ConnectStatus += s => seen.Add("status");
        events.Recvsms += (p, c, y, mo, d, h, mi, s) => seen.Add("recv");
        // Two different events with handlers give two sinks here.
        Assert.Equal(2, control.Sinks.Count());
        ((IDisposable)events).Dispose();
        Assert.Empty(control.Sinks);
        control.ConnectModem("COM1", 9600, 0);
        control.ReceiveSms("136", "back", DateTime.Now);
        Assert.Empty(seen);
    }
}
