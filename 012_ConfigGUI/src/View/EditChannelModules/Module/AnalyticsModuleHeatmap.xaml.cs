using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Heatmap (AnalyticsModuleHeatmapViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleHeatmap : UserControl
{
    public AnalyticsModuleHeatmap() => InitializeComponent();
}
