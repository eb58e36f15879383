using System.Windows.Media.Effects;


namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для RebootServerSlide.xaml
    /// </summary>
    public partial class RebootServerSlide
    {
        public RebootServerSlide()
        {
            // Loads the slide's XAML; named elements are usable only after this call.
            InitializeComponent();
        }
    }
}
