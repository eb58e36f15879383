using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Volume Detector3 D (AnalyticsModuleVolumeDetector3DViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleVolumeDetector3D : UserControl
{
    public AnalyticsModuleVolumeDetector3D() => InitializeComponent();
}
