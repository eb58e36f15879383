using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Speed (AnalyticsModuleSpeedViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleSpeed : UserControl
{
    public AnalyticsModuleSpeed() => InitializeComponent();
}
