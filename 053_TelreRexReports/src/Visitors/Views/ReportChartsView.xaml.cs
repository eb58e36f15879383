using System.Windows.Controls;

namespace TelreRex.Reports.Visitors.Views
{
    /// <summary>
    /// Логика взаимодействия для ReportChartsView.xaml
    /// </summary>
    public partial class ReportChartsView : UserControl
    {
        public ReportChartsView()
        {
            // All content comes from the XAML; there is no code-behind logic.
            InitializeComponent();
        }
    }
}
