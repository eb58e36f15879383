using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Rock Chip Smoke (AnalyticsModuleRcSmokeViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcSmoke : UserControl
{
    public AnalyticsModuleRcSmoke() => InitializeComponent();
}
