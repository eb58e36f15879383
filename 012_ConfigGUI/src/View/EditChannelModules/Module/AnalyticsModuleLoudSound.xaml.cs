using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Loud sound (AnalyticsModuleLoudSoundViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleLoudSound : UserControl
{
    public AnalyticsModuleLoudSound() => InitializeComponent();
}
