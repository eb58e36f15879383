using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Object Class Detector (AnalyticsModuleObjectClassDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleObjectClassDetector : UserControl
{
    public AnalyticsModuleObjectClassDetector() => InitializeComponent();
}
