/*
 * Code-behind for the AuthorizationView Catel user control; its constructor only loads the XAML
 * markup.
 */
using System.Windows;
using MahApps.Metro.Controls.Dialogs;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для AuthorizationView.xaml
    /// </summary>
    public partial class AuthorizationView : Catel.Windows.Controls.UserControl
    {
        public AuthorizationView()
        {
            InitializeComponent();
        }
    }
}
