/*
 * Delegate type for the ConnectStatus event, carrying the control's int status.
 */
namespace WelmeVel {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void _DDraravoSmsGwEvents_ConnectStatusEventHandler(int nStatus);
}
