using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Smoking Control (AnalyticsModuleSmokingControlViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleSmokingControl : UserControl
{
    public AnalyticsModuleSmokingControl() => InitializeComponent();
}
