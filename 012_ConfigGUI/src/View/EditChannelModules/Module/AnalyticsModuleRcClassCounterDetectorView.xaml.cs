using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Rock Chip Class Counter Detector (AnalyticsModuleRcClassCounterDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcClassCounterDetectorView : UserControl
{
    public AnalyticsModuleRcClassCounterDetectorView() => InitializeComponent();
}
