using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Weapon (AnalyticsModuleWeaponViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleWeapon : UserControl
{
    public AnalyticsModuleWeapon() => InitializeComponent();
}
