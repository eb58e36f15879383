/*
 * Code-behind whose only work is loading the slide declared in its paired XAML.
 */
using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для CamerasAuthSettingsSlide.xaml
    /// </summary>
    public partial class CamerasAuthSettingsSlide
    {
        public CamerasAuthSettingsSlide()
        {
            // Builds the elements declared in markup.
            InitializeComponent();
        }
    }
}
