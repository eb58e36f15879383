using Catel.Windows.Controls;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для ChangePasswordView.xaml
    /// </summary>
    public partial class ChangePasswordView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup for the password change view.
        /// </summary>
        public ChangePasswordView()
        {
            InitializeComponent();
        }
    }
}
