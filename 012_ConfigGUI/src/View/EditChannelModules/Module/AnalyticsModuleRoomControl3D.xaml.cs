using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Room control 3D (AnalyticsModuleRoomControl3DViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRoomControl3D : UserControl
{
    public AnalyticsModuleRoomControl3D() => InitializeComponent();
}
