using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Motion (AnalyticsModuleMotionViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleMotion : UserControl
{
    public AnalyticsModuleMotion() => InitializeComponent();
}
