using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Intrusion (AnalyticsModuleIntrusionViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleIntrusion : UserControl
{
    public AnalyticsModuleIntrusion() => InitializeComponent();
}
