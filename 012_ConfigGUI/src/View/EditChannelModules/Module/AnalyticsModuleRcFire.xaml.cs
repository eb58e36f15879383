using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Rock Chip Fire (AnalyticsModuleRcFireViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcFire : UserControl
{
    public AnalyticsModuleRcFire() => InitializeComponent();
}
