/*
 * Code-behind for a Catel user control; its constructor only loads SecuritySettingsView.xaml.
 */
using Catel.Windows.Controls;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для SecuritySettingsView.xaml
    /// </summary>
    public partial class SecuritySettingsView : UserControl
    {
        public SecuritySettingsView()
        {
            InitializeComponent();
        }
    }
}
