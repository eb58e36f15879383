using System.Windows.Controls;

namespace TelreRex.Reports.PeopleCounter.Views;

public partial class ReportChartsView : UserControl
{
    public ReportChartsView()
    {
        InitializeComponent();
    }
}
