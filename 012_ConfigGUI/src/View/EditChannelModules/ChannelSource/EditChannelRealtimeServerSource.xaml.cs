using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelRealtimeServerSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelRealtimeServerSource : UserControl
{
    public EditChannelRealtimeServerSource()
    {
        InitializeComponent();
    }
}
