using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Rock Chip Shift Detector (AnalyticsModuleRcShiftDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcShiftDetectorView : UserControl
{
    public AnalyticsModuleRcShiftDetectorView() => InitializeComponent();
}
