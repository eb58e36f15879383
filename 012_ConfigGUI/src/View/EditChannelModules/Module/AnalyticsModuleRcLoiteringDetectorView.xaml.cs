using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// RockChip loitering (AnalyticsModuleRcLoiteringDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcLoiteringDetectorView : UserControl
{
    public AnalyticsModuleRcLoiteringDetectorView() => InitializeComponent();
}
