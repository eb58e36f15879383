using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// RockChip face recognition (AnalyticsModuleRcFaceRecognitionViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleRcFaceRecognition : UserControl
{
    public AnalyticsModuleRcFaceRecognition() => InitializeComponent();
}
