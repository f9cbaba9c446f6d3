// Stand-in for Silverlight's element classes in System.Windows and System.Windows.Controls: the
// members that BelvaVan and Visifire's stand-in use. They hold their values; nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs { }

    public abstract class UIElement { }

    public abstract class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public string Name { get; set; }
        public event RoutedEventHandler Loaded;

        public object FindName(string name) { return Names.TryGetValue(name, out object found) ? found : null; }

        internal void OnLoaded() { Loaded?.Invoke(this, new RoutedEventArgs()); }
    }
}

namespace System.Windows.Controls
{
    public sealed class UIElementCollection : Collection<UIElement> { }

    public abstract class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
    }

    public class Grid : Panel { }

    public class UserControl : FrameworkElement
    {
        /// <summary>
        /// Content is public here, so a host can read it from outside; Silverlight's
        /// UserControl.Content is protected.
        /// </summary>
        public UIElement Content { get; set; }
    }
}
