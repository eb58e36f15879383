using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для CamerasDiscoverySlide.xaml
    /// </summary>
    public partial class CamerasDiscoverySlide
    {
        /// <summary>
        /// Loads the XAML markup; any logic added here must follow InitializeComponent.
        /// </summary>
        public CamerasDiscoverySlide()
        {
            InitializeComponent();
        }
    }
}
