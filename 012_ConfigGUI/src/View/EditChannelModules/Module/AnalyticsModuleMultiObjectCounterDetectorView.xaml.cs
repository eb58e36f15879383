using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Multi Object Counter (AnalyticsModuleMultiObjectCounterViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleMultiObjectCounterDetectorView : UserControl
{
    public AnalyticsModuleMultiObjectCounterDetectorView() => InitializeComponent();
}
