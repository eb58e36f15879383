using Catel.Windows.Controls;

namespace TelreRex.Reports.Visitors.Views;

/// <summary>
/// Логика взаимодействия для VisitorsReportView.xaml
/// </summary>
public partial class VisitorsReportView : UserControl
{
    /// <summary>
    /// Derives from Catel's UserControl, matching the catel root element in XAML.
    /// </summary>
    public VisitorsReportView()
    {
        InitializeComponent();
    }
}
