using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// RockChip line crossing (AnalyticsModuleRcCrossLineViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcCrossLine : UserControl
{
    public AnalyticsModuleRcCrossLine() => InitializeComponent();
}
