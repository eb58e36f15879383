using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Room control (AnalyticsModuleRoomControlViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRoomControl : UserControl
{
    public AnalyticsModuleRoomControl() => InitializeComponent();
}
