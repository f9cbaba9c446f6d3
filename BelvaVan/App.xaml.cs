/*
 * Hooks startup, exit and unhandled-exception handlers, then loads the application's XAML; startup
 * shows a new Page as the root visual, while the exit and exception handlers are empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelvaVan
{
    public partial class App : Application
    {

        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;

            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The Page starts blank and draws a chart only once page script calls its BuildChart.
            this.RootVisual = new Page();
        }

        private void Application_Exit(object sender, EventArgs e)
        {

        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {

        }
    }
}
