// Stand-in for Silverlight's System.Windows.Application: the members that BelvaVan's App uses, and
// LoadComponent, which builds the elements of an embedded XAML file onto its component. Not a
// renderer: elements only hold what the code puts in them.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Imitates Silverlight's application object; Exit and UnhandledException are never raised in
    /// this stub, unlike Silverlight.
    /// </summary>
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class StartupEventArgs : EventArgs
    {
        public IDictionary<string, string> InitParams { get; } = new Dictionary<string, string>();
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// InitParams is always empty here, while Silverlight fills it from the plug-in's
        /// initParams.
        /// </summary>
        internal void OnStartup() { Startup?.Invoke(this, new StartupEventArgs()); }

        /// <summary>
        /// Loads "/Assembly;component/File.xaml", embedded under the logical name File.xaml, onto
        /// component: child elements are made from System.Windows.Controls and named by x:Name.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            using (Stream stream = Assembly.Load(parts[0]).GetManifestResourceStream(parts[1]))
            {
                XElement root = XElement.Load(stream);
                FrameworkElement scope = component as FrameworkElement;
                foreach (XElement child in root.Elements())
                    if (!child.Name.LocalName.Contains("."))
                        AddChild(component, Build(child, scope));
            }
        }

        static UIElement Build(XElement element, FrameworkElement scope)
        {
            FrameworkElement built = (FrameworkElement)Activator.CreateInstance(typeof(Grid).Assembly.GetType("System.Windows.Controls." + element.Name.LocalName, true));
            // Only Name is read from the attributes, and property elements are skipped, whereas
            // Silverlight's XAML loader sets both as properties.
            XAttribute name = element.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")) ?? element.Attribute("Name");
            if (name != null) scope.Names[built.Name = name.Value] = built;
            foreach (XElement child in element.Elements())
                if (!child.Name.LocalName.Contains("."))
                    AddChild(built, Build(child, scope));
            return built;
        }

        static void AddChild(object parent, UIElement child)
        {
            if (parent is Panel panel) panel.Children.Add(child);
            else ((UserControl)parent).Content = child;
        }
    }
}
