/*
 * Code-behind for a Catel user control; its constructor only loads RegistrationView.xaml.
 */
using System.Windows;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для RegistrationView.xaml
    /// </summary>
    public partial class RegistrationView : Catel.Windows.Controls.UserControl
    {
        public RegistrationView()
        {
            InitializeComponent();
        }
    }
}
