using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for ManyServersTitleView.xaml
    /// </summary>
    public partial class ManyServersTitleView : UserControl
    {
        /// <summary>
        /// Title view with no code-behind logic.
        /// </summary>
        public ManyServersTitleView()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
