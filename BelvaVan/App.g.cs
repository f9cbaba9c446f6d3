// The part of App that the Silverlight build generates from App.xaml.
namespace BelvaVan
{
    public partial class App : System.Windows.Application
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/BelvaVan;component/App.xaml", System.UriKind.Relative));
        }
    }
}
