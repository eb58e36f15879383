using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Sabotage (AnalyticsModuleSabotageViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleSabotage : UserControl
{
    public AnalyticsModuleSabotage() => InitializeComponent();
}
