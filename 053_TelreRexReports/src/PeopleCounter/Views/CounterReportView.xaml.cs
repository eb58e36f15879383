using Catel.Windows.Controls;

namespace TelreRex.Reports.PeopleCounter.Views;

public partial class CounterReportView : UserControl
{
    public CounterReportView()
    {
        InitializeComponent();
    }
}
