namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для OnvifCamerasWizzardView.xaml
    /// </summary>
    public partial class OnvifCamerasWizzardView
    {
        public OnvifCamerasWizzardView()
        {
            // Builds the wizard view from XAML; it must stay the first call.
            InitializeComponent();
        }
    }
}
