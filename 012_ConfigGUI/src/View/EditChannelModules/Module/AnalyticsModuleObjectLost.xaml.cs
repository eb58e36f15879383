using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.Module;

/// <summary>
/// The left objects detector's settings (AnalyticsModuleObjectLostViewModel): the time before an object counts as left, its kind and the object sizes drawn over the video.
/// </summary>
public partial class AnalyticsModuleObjectLost : UserControl
{
    public AnalyticsModuleObjectLost() => InitializeComponent();
}
