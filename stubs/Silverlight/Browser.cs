// Stand-in for Silverlight's System.Windows.Browser: registering an object for page script.
using System.Collections.Generic;

namespace System.Windows.Browser
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    public sealed class ScriptableMemberAttribute : Attribute { }

    public static class HtmlPage
    {
        internal static readonly Dictionary<string, object> Scriptable = new Dictionary<string, object>();

        /// <summary>
        /// A null instance is stored here, where Silverlight throws ArgumentNullException.
        /// </summary>
        public static void RegisterScriptableObject(string scriptKey, object instance) { Scriptable[scriptKey] = instance; }
    }
}
