using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Safety Detector (AnalyticsModuleSafetyDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleSafetyDetectorView : UserControl
{
    public AnalyticsModuleSafetyDetectorView() => InitializeComponent();
}
