/*
 * Code-behind for a Catel user control whose constructor only loads the markup in
 * ExportClientSettingsView.xaml.
 */
using Catel.Windows.Controls;
using Expression = System.Linq.Expressions.Expression;

namespace TelreRex.ClientSettings.Views
{
    /// <summary>
    /// Логика взаимодействия для ExportClientSettingsView.xaml
    /// </summary>
    public partial class ExportClientSettingsView : UserControl
    {
        public ExportClientSettingsView()
        {
            InitializeComponent();
        }
    }
}
