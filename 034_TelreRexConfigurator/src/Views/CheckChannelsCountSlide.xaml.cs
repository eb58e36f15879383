/*
 * Code-behind that only loads the slide defined in its paired XAML.
 */
using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для CheckChannelsCountSlide.xaml
    /// </summary>
    public partial class CheckChannelsCountSlide
    {
        public CheckChannelsCountSlide()
        {
            // Elements named in the markup exist only after this call.
            InitializeComponent();
        }
    }
}
