using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Protective equipment (AnalyticsModuleProtectiveEquipmentDetectorViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleProtectiveEquipmentDetectorView : UserControl
{
    public AnalyticsModuleProtectiveEquipmentDetectorView() => InitializeComponent();
}
