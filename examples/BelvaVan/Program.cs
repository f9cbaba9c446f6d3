// Does the host's part: the Silverlight plug-in stand-in starts App, and, as page script would, asks
// the object registered as "SilverightChart" for a chart of data that this example writes locally.
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using BelvaVan;
using SilverlightHost;
using Visifire.Charts;

class Program
{
    static void Main()
    {
        App app = new App();
        Host.Start(app);
        string file = Path.Combine(Path.GetTempPath(), "belvavan-example.txt");
        File.WriteAllText(file, "Sales|Jan@120|Feb@150.5|Mar@90^Costs|Jan@80|Feb@95|Mar@70");
        Host.Invoke("SilverightChart", "BuildChart", "First quarter", "Line", new Uri(file).AbsoluteUri, 640, 320);
        if (!Host.RunPending(TimeSpan.FromSeconds(30))) throw new TimeoutException("The chart data did not arrive.");

        Chart chart = (Chart)((Grid)((UserControl)app.RootVisual).Content).Children[0];
        Console.WriteLine("Title: " + chart.Children.OfType<Title>().Single().Text);
        Console.WriteLine("Size: " + chart.Width + " x " + chart.Height + ", theme " + chart.Theme + ", animation " + chart.AnimationType + ", watermark " + chart.Watermark);
        foreach (DataSeries series in chart.Children.OfType<DataSeries>())
            Console.WriteLine(series.LegendText + " (" + series.RenderAs + "): " + string.Join(", ", series.Children.Cast<DataPoint>().Select(p => p.AxisLabel + " " + p.YValue)));
    }
}
