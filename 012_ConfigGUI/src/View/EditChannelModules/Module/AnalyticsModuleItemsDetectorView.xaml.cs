using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Items (AnalyticsModuleItemsDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleItemsDetectorView : UserControl
{
    public AnalyticsModuleItemsDetectorView() => InitializeComponent();
}
