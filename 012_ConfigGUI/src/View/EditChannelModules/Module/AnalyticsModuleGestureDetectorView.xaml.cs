using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Gestures (AnalyticsModuleGestureDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleGestureDetectorView : UserControl
{
    public AnalyticsModuleGestureDetectorView() => InitializeComponent();
}
