using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Rock Chip Counter (AnalyticsModuleRcCounterViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcCounter : UserControl
{
    public AnalyticsModuleRcCounter() => InitializeComponent();
}
