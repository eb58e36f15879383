/*
 * Code-behind that only loads the view declared in its paired XAML.
 */
using System.Windows.Media.Effects;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Логика взаимодействия для VideoServerSecurityRootView.xaml
    /// </summary>
    public partial class VideoServerSecurityRootView
    {
        public VideoServerSecurityRootView()
        {
            // Constructs the element tree described by the markup.
            InitializeComponent();
        }
    }
}
