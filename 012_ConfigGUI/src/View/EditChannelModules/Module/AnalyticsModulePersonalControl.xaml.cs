using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// The mask control detector's settings (AnalyticsModulePersonalControlViewModel): the zone and
/// the smallest and largest face, drawn as ellipses over the video.
/// </summary>
public partial class AnalyticsModulePersonalControl : UserControl
{
    public AnalyticsModulePersonalControl() => InitializeComponent();
}
