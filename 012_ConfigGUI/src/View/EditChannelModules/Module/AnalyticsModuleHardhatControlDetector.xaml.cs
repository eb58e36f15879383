using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Hardhat Control Detector (AnalyticsModuleHardhatControlDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleHardhatControlDetector : UserControl
{
    public AnalyticsModuleHardhatControlDetector() => InitializeComponent();
}
