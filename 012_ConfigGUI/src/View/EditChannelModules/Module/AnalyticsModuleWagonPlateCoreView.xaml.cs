using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Wagon Plate Core (AnalyticsModuleWagonPlateCoreViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleWagonPlateCoreView : UserControl
{
    public AnalyticsModuleWagonPlateCoreView() => InitializeComponent();
}
