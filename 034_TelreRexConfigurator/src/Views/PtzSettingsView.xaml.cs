using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for PtzSettingsView.xaml
    /// </summary>
    public partial class PtzSettingsView : UserControl
    {
        /// <summary>
        /// Settings view with no code-behind logic.
        /// </summary>
        public PtzSettingsView()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
