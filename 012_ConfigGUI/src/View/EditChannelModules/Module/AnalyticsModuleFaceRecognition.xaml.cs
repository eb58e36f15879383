using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Face Recognition (AnalyticsModuleFaceRecognitionViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleFaceRecognition : UserControl
{
    public AnalyticsModuleFaceRecognition() => InitializeComponent();
}
