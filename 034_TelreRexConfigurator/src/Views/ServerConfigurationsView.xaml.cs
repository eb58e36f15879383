using System.Windows;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for ServerConfigurationsView.xaml
    /// </summary>
    public partial class ServerConfigurationsView
    {
        public ServerConfigurationsView()
        {
            // Builds the view from XAML; code touching controls must come after it.
            InitializeComponent();
        }
    }
}
