using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Net;
using Visifire.Charts;

namespace BelvaVan
{
    public partial class Page : UserControl
    {
        string ChartTitle = "";
        string ChartType = "Column";
        int cWidth = 800, cHeight = 300;

        public Page()
        {
            Width = 800;
            Height = 200;
            InitializeComponent();
            Loaded += new RoutedEventHandler(Page_Loaded);
        }

        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Script reaches BuildChart only under this exact registered name, and only after the
            // control has loaded.
            HtmlPage.RegisterScriptableObject("SilverightChart", this);
        }

        /// <summary>
        /// Stores the settings and starts an asynchronous download; the chart is drawn later in the
        /// completion callback, not here.
        /// </summary>
        [ScriptableMember]
        public void BuildChart(string chartitle, string charttype, string url, int width, int height)
        {
            ChartTitle = chartitle;
            ChartType = charttype;
            cWidth = width;
            cHeight = height;
            Uri Url = new Uri(url);
            WebClient WebClientObj = new WebClient();
            WebClientObj.DownloadStringCompleted += new DownloadStringCompletedEventHandler(DownloadStringCompleted);
            WebClientObj.DownloadStringAsync(Url);
        }

        void CreateChart(string chartData)
        {
            Chart chart = new Chart();
            // Split chart series
            string[] ChartSeries = chartData.Split('^');
            for (int i = 0; i < ChartSeries.Length; i++)
            {
                DataSeries dataSeries = new DataSeries();
                string[] ChartDataPoint = ChartSeries[i].Split('|');
                dataSeries.LegendText = ChartDataPoint[0];
                for (int j = 1; j < ChartDataPoint.Length; j++)
                {
                    DataPoint datapoint = new DataPoint();
                    string[] ChartValues = ChartDataPoint[j].Split('@');
                    // A point without a value part, such as the empty one after a trailing '|', is skipped
                    if (ChartValues.Length < 2 || ChartValues[1] == "") continue;
                    datapoint.YValue = Convert.ToDouble(ChartValues[1]);
                    datapoint.AxisLabel = ChartValues[0];
                    dataSeries.Children.Add(datapoint);

                }
                // Every series is drawn with the one chart type passed in from script.
                dataSeries.RenderAs = ChartType;
                chart.Children.Add(dataSeries);
            }

            // Create a Title object and set its text property to display a title for Chart on top
            Title title = new Title();
            title.Text = ChartTitle;

            // Add title to the Chart
            chart.Children.Add(title);
            // Set the width and height of the Chart
            chart.Width = cWidth;
            chart.Height = cHeight;
            // Set the Theme property
            chart.Theme = "Theme1";
            // Set the animation type for the chart
            chart.AnimationType = "Type3";
            // Switch Off the watermark
            chart.Watermark = false;
            // Add Chart to LayoutRoot to display the Chart
            LayoutRoot.Children.Clear();
            LayoutRoot.Children.Add(chart);
        }

        void DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On a failed download nothing is drawn, and a chart from an earlier call stays, since
            // only CreateChart clears the layout.
            if (e.Error == null)
                CreateChart(e.Result);
        }
    }
}
