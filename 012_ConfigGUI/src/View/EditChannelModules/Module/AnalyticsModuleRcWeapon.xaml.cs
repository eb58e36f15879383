using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Rock Chip Weapon (AnalyticsModuleRcWeaponViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcWeapon : UserControl
{
    public AnalyticsModuleRcWeapon() => InitializeComponent();
}
