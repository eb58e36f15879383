/*
 * Code-behind for a plain WPF user control; its constructor only loads the markup from
 * EnterpriseAuthLoadingView.xaml.
 */
using System.Windows;

namespace TelreRex.ClientSettings.Views.Enterprise
{
    /// <summary>
    /// Логика взаимодействия для EnterpriseAuthLoadingView.xaml
    /// </summary>
    public partial class EnterpriseAuthLoadingView : System.Windows.Controls.UserControl
    {
        public EnterpriseAuthLoadingView()
        {
            InitializeComponent();
        }
    }
}
