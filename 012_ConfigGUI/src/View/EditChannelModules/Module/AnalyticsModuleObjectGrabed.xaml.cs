using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// The removed objects detector's settings (AnalyticsModuleObjectGrabedViewModel): the time before an object counts as removed and the object sizes drawn over the video.
/// </summary>
public partial class AnalyticsModuleObjectGrabed : UserControl
{
    public AnalyticsModuleObjectGrabed() => InitializeComponent();
}
