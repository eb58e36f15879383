using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelRtspSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelRtspSource : UserControl
{
    public EditChannelRtspSource()
    {
        InitializeComponent();
    }
}
