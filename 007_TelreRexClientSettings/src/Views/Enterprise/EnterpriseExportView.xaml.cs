/*
 * Code-behind for a plain WPF user control whose constructor only loads the markup in
 * EnterpriseExportView.xaml.
 */
using System.Windows.Controls;
using Expression = System.Linq.Expressions.Expression;

namespace TelreRex.ClientSettings.Views.Enterprise
{
    /// <summary>
    /// Логика взаимодействия для EnterpriseExportView.xaml
    /// </summary>
    public partial class EnterpriseExportView : UserControl
    {
        public EnterpriseExportView()
        {
            InitializeComponent();
        }
    }
}
