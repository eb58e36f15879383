/*
 * Code-behind for a Catel user control; its constructor only loads PasswordSettingsView.xaml.
 */
using System.Windows;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для PasswordSettingsView.xaml
    /// </summary>
    public partial class PasswordSettingsView : Catel.Windows.Controls.UserControl
    {
        public PasswordSettingsView()
        {
            InitializeComponent();
        }
    }
}
