using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// QRVerification (AnalyticsModuleQRVerificationViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleQRVerification : UserControl
{
    public AnalyticsModuleQRVerification() => InitializeComponent();
}
