/*
 * Drives BelvaVan's App through the SilverlightHost test host. Each test calls the page's
 * script-registered BuildChart with a title, chart type, data URL and size, runs the pending work,
 * and checks the Visifire chart left in the page's root grid. Chart data is written to a temporary
 * file and passed as a file URI.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using BelvaVan;
using SilverlightHost;
using Visifire.Charts;
using Xunit;

public class BelvaVanTests
{
    readonly App app = new App();

    public BelvaVanTests() { Host.Start(app); }

    Grid LayoutRoot { get { return (Grid)((UserControl)app.RootVisual).Content; } }

    static string Data(string text)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, text);
        return new Uri(file).AbsoluteUri;
    }

    /// <summary>
    /// Fails the test if the pending work, which includes the download, has not finished within 30
    /// seconds. Single then requires exactly one element in the grid.
    /// </summary>
    Chart BuildChart(string title, string type, string url, int width, int height)
    {
        Host.Invoke("SilverightChart", "BuildChart", title, type, url, width, height);
        Assert.True(Host.RunPending(TimeSpan.FromSeconds(30)));
        return (Chart)LayoutRoot.Children.Single();
    }

    [Fact]
    public void StartupShowsThePageThatRegistersItselfForScript()
    {
        Assert.IsType<Page>(app.RootVisual);
        Assert.Same(app.RootVisual, Host.GetScriptableObject("SilverightChart"));
        Assert.Empty(LayoutRoot.Children);
    }

    [Fact]
    public void BuildsAChartOfEverySeriesInTheDownloadedData()
    {
        // The data lists series split by ^, each a name followed by |-separated points of the form
        // label@value.
        Chart chart = BuildChart("Sales", "Line", Data("North|Jan@10|Feb@20.5|Mar@30^South|Jan@5|Feb@7"), 640, 320);
        Assert.Equal("Sales", chart.Children.OfType<Title>().Single().Text);
        Assert.Equal(new[] { 640.0, 320.0 }, new[] { chart.Width, chart.Height });
        Assert.Equal("Theme1 Type3 False", chart.Theme + " " + chart.AnimationType + " " + chart.Watermark);
        DataSeries[] series = chart.Children.OfType<DataSeries>().ToArray();
        Assert.Equal(new[] { "North Line", "South Line" }, series.Select(s => s.LegendText + " " + s.RenderAs));
        Assert.Equal("Jan 10,Feb 20.5,Mar 30", string.Join(",", series[0].Children.Cast<DataPoint>().Select(p => p.AxisLabel + " " + p.YValue)));
        Assert.Equal("Jan 5,Feb 7", string.Join(",", series[1].Children.Cast<DataPoint>().Select(p => p.AxisLabel + " " + p.YValue)));
    }

    [Fact]
    public void AFailedDownloadLeavesTheEarlierChart()
    {
        Chart first = BuildChart("First", "Column", Data("A|x@1"), 800, 300);
        // A URI to a file that does not exist makes the download fail. The grid must still hold
        // the first chart object, with its first title.
        Assert.Same(first, BuildChart("Second", "Pie", new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).AbsoluteUri, 400, 200));
        Assert.Equal("First", first.Children.OfType<Title>().Single().Text);
    }
}
