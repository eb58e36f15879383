using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Loitering (AnalyticsModuleLoiteringDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleLoiteringDetectorView : UserControl
{
    public AnalyticsModuleLoiteringDetectorView() => InitializeComponent();
}
