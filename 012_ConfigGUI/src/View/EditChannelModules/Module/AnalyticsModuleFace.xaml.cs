using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// The face detector's settings (AnalyticsModuleFaceViewModel): sensitivity and the smallest and largest face, drawn as ellipses over the video.
/// </summary>
public partial class AnalyticsModuleFace : UserControl
{
    public AnalyticsModuleFace() => InitializeComponent();
}
