using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Fire (AnalyticsModuleFireViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleFire : UserControl
{
    public AnalyticsModuleFire() => InitializeComponent();
}
