using System.Windows;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для ServerChannelsSetupView.xaml
    /// </summary>
    public partial class ServerChannelsSetupView
    {
        public ServerChannelsSetupView()
        {
            // Builds the setup view from XAML before any named control is used.
            InitializeComponent();
        }
    }
}
