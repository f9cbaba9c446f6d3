// Stand-in for the Visifire chart library (Visifire.Charts): the members that BelvaVan's Page sets.
// Not a renderer: a chart holds its series, points and title as the code gives them.
using System.Windows;
using System.Windows.Controls;

namespace Visifire.Charts
{
    public class Chart : Panel
    {
        public string Theme { get; set; }
        public string AnimationType { get; set; }
        public bool Watermark { get; set; } = true;
    }

    public class DataSeries : Panel
    {
        public string LegendText { get; set; }
        public string RenderAs { get; set; }
    }

    public class DataPoint : FrameworkElement
    {
        public double YValue { get; set; }
        public string AxisLabel { get; set; }
    }

    public class Title : FrameworkElement
    {
        public string Text { get; set; }
    }
}
