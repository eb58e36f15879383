using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Plate Control (AnalyticsModulePlateControlViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModulePlateControl : UserControl
{
    public AnalyticsModulePlateControl() => InitializeComponent();
}
