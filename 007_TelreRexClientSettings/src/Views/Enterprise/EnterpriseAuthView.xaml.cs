/*
 * Code-behind for a WPF user control; its constructor only loads the markup from
 * EnterpriseAuthView.xaml.
 */
using System.Windows;

namespace TelreRex.ClientSettings.Views.Enterprise
{
    /// <summary>
    /// Логика взаимодействия для EnterpriseAuthView.xaml
    /// </summary>
    public partial class EnterpriseAuthView : System.Windows.Controls.UserControl
    {
        public EnterpriseAuthView()
        {
            InitializeComponent();
        }
    }
}
