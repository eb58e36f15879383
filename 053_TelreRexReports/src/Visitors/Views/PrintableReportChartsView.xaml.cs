/*
 * Code-behind for the printable report charts control; it only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace TelreRex.Reports.Visitors.Views
{
    /// <summary>
    /// Логика взаимодействия для PrintableReportChartsView.xaml
    /// </summary>
    public partial class PrintableReportChartsView : UserControl
    {
        public PrintableReportChartsView()
        {
            InitializeComponent();
        }
    }
}
