using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Licence plate recognition (AnalyticsModuleLicensePlateRecognitionViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleLicensePlateRecognition : UserControl
{
    public AnalyticsModuleLicensePlateRecognition() => InitializeComponent();
}
