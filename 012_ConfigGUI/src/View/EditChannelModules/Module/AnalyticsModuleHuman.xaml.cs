using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Human (AnalyticsModuleHumanViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleHuman : UserControl
{
    public AnalyticsModuleHuman() => InitializeComponent();
}
