using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// The danger zone detector's settings (AnalyticsModuleZoneControlViewModel): what it watches
/// (faces, people, objects), the start and work times and the size figures drawn over the video.
/// </summary>
public partial class AnalyticsModuleZoneControl : UserControl
{
    public AnalyticsModuleZoneControl() => InitializeComponent();
}
