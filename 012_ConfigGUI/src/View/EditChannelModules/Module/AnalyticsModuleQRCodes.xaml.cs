using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// QRCodes (AnalyticsModuleQRCodesViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleQRCodes : UserControl
{
    public AnalyticsModuleQRCodes() => InitializeComponent();
}
