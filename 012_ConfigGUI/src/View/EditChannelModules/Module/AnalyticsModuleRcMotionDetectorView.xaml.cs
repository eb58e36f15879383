using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// RockChip motion (AnalyticsModuleRcMotionDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcMotionDetectorView : UserControl
{
    public AnalyticsModuleRcMotionDetectorView() => InitializeComponent();
}
