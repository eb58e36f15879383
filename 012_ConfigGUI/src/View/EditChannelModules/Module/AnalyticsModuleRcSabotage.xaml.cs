using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Rock Chip Sabotage (AnalyticsModuleRcSabotageViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcSabotage : UserControl
{
    public AnalyticsModuleRcSabotage() => InitializeComponent();
}
