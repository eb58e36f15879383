using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The server's licence report (LicenseCheckingReportViewModel): what the licence allows and the errors of its last check.
/// </summary>
public partial class LicenseCheckingReportView : UserControl
{
    public LicenseCheckingReportView() => InitializeComponent();
}
