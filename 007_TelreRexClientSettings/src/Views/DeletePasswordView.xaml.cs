using System.Windows.Controls;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для DeletePasswordView.xaml
    /// </summary>
    public partial class DeletePasswordView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup for the password removal view.
        /// </summary>
        public DeletePasswordView()
        {
            InitializeComponent();
        }
    }
}
