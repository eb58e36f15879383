/*
 * Code-behind for the reports view; the constructor only loads its XAML.
 */
using Catel.Windows.Controls;

namespace TelreRex.Reports.Views
{
    public partial class ReportsView : UserControl
    {
        public ReportsView()
        {
            InitializeComponent();
        }
    }
}
