using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для NetworkAdaptersSlide.xaml
    /// </summary>
    public partial class NetworkAdaptersSlide
    {
        public NetworkAdaptersSlide()
        {
            // Builds the slide from XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
