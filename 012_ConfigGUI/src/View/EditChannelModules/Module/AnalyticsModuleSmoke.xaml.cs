using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Smoke (AnalyticsModuleSmokeViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleSmoke : UserControl
{
    public AnalyticsModuleSmoke() => InitializeComponent();
}
