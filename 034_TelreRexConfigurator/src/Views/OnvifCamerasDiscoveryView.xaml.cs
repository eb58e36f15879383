using System.Windows;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для OnvifCamerasDiscoveryView.xaml
    /// </summary>
    public partial class OnvifCamerasDiscoveryView
    {
        /// <summary>
        /// InitializeComponent builds the tree from the XAML; named elements stay null until it
        /// runs.
        /// </summary>
        public OnvifCamerasDiscoveryView()
        {
            InitializeComponent();
        }
    }
}
