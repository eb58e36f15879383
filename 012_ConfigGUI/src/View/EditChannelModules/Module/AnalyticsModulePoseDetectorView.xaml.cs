using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Pose Detector (AnalyticsModulePoseDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModulePoseDetectorView : UserControl
{
    public AnalyticsModulePoseDetectorView() => InitializeComponent();
}
