using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Wagon Recognition (AnalyticsModuleWagonRecognitionViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleWagonRecognition : UserControl
{
    public AnalyticsModuleWagonRecognition() => InitializeComponent();
}
