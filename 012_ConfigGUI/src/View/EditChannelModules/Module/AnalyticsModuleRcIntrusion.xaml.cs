using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// RockChip intrusion (AnalyticsModuleRcIntrusionViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcIntrusion : UserControl
{
    public AnalyticsModuleRcIntrusion() => InitializeComponent();
}
