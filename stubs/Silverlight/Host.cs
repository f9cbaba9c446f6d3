// Stand-in for the Silverlight plug-in that hosts an application in a web page: it starts the
// application, shows its root visual (raising Loaded), runs callbacks posted to its UI thread, and
// lets page script call the [ScriptableMember] methods of an object registered with HtmlPage.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Browser;

namespace SilverlightHost
{
    public static class Host
    {
        sealed class UiThread : SynchronizationContext
        {
            internal readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();
            public override void Post(SendOrPostCallback d, object state) { Posted.Add(() => d(state)); }
        }

        static UiThread uiThread;

        /// <summary>
        /// Runs UI work on the calling thread with the UI thread's context, so that what it starts posts
        /// its callbacks there; the caller's own context (a test runner's, say) is put back after.
        /// </summary>
        static void OnUiThread(Action work)
        {
            SynchronizationContext caller = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(uiThread);
            try { work(); }
            finally { SynchronizationContext.SetSynchronizationContext(caller); }
        }

        /// <summary>Starts the application on the calling thread, which becomes its UI thread.</summary>
        public static void Start(Application application)
        {
            uiThread = new UiThread();
            OnUiThread(() =>
            {
                application.OnStartup();
                (application.RootVisual as FrameworkElement)?.OnLoaded();
            });
        }

        /// <summary>Runs the next callback posted to the UI thread; false when none came in time.</summary>
        public static bool RunPending(TimeSpan timeout)
        {
            if (!uiThread.Posted.TryTake(out Action callback, timeout)) return false;
            OnUiThread(callback);
            return true;
        }

        public static object GetScriptableObject(string scriptKey)
        {
            return HtmlPage.Scriptable.TryGetValue(scriptKey, out object instance) ? instance : null;
        }

        /// <summary>Calls a scriptable method as page script does, converting script's numbers.</summary>
        public static object Invoke(string scriptKey, string methodName, params object[] args)
        {
            object instance = GetScriptableObject(scriptKey) ?? throw new InvalidOperationException("No scriptable object " + scriptKey);
            MethodInfo method = instance.GetType().GetMethod(methodName);
            if (method == null || method.GetCustomAttribute<ScriptableMemberAttribute>() == null) throw new MissingMethodException(scriptKey, methodName);
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++) args[i] = Convert.ChangeType(args[i], parameters[i].ParameterType);
            object result = null;
            OnUiThread(() => result = method.Invoke(instance, args));
            return result;
        }
    }
}
