namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для OnvifCamerasDiscoverySettingsView.xaml
    /// </summary>
    public partial class OnvifCamerasDiscoverySettingsView
    {
        public OnvifCamerasDiscoverySettingsView()
        {
            // Loads the settings view from XAML before any control access in this constructor.
            InitializeComponent();
        }
    }
}
