using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// Upload (AnalyticsModuleUploadViewModel): its settings and commands; the zones and lines are drawn over the video.
/// </summary>
public partial class AnalyticsModuleUploadView : UserControl
{
    public AnalyticsModuleUploadView() => InitializeComponent();
}
