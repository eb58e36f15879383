namespace TelreRex.Reports.Views;

public partial class ReportsHeaderView
{
    public ReportsHeaderView()
    {
        InitializeComponent();
    }
}
