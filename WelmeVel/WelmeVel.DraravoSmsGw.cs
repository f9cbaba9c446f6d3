namespace WelmeVel {
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface: new DraravoSmsGw() creates a DraravoSmsGwClass, and its members are
    /// those of the default interface and the event interface.
    /// </summary>
    [ComImport, Guid("A243F649-BC04-442A-8FEF-90B84E6F0B87"), CoClass(typeof(DraravoSmsGwClass))]
    public interface DraravoSmsGw : _DDraravoSmsGw, _DDraravoSmsGwEvents_Event {
    }
}
