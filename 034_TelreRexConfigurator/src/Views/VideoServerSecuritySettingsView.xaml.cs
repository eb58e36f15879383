/*
 * Code-behind for a settings view whose layout comes entirely from its paired XAML.
 */
using Catel.Windows.Controls;

namespace TelreRex.Configurator.Views
{
	/// <summary>
	/// Interaction logic for VideoServerSecuritySettingsView.xaml
	/// </summary>
	public partial class VideoServerSecuritySettingsView
	{
        public VideoServerSecuritySettingsView()
        {
            // Builds the elements declared in the markup.
            InitializeComponent();
        }
    }
}
