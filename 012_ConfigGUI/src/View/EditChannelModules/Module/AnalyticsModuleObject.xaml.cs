using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Object (AnalyticsModuleObjectViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleObject : UserControl
{
    public AnalyticsModuleObject() => InitializeComponent();
}
