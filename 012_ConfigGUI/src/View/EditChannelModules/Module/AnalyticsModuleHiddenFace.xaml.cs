using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// The hidden face detector's settings (AnalyticsModuleHiddenFaceViewModel): the hiding time, the zone and the face and object sizes drawn over the video.
/// </summary>
public partial class AnalyticsModuleHiddenFace : UserControl
{
    public AnalyticsModuleHiddenFace() => InitializeComponent();
}
