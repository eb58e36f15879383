using System.Windows.Controls;

namespace TelreRex.Reports.PeopleCounter.Views;

public partial class PrintableReportChartsView : UserControl
{
    public PrintableReportChartsView()
    {
        InitializeComponent();
    }
}
