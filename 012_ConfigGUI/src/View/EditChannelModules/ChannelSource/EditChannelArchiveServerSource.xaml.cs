using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelArchiveServerSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelArchiveServerSource : UserControl
{
    public EditChannelArchiveServerSource()
    {
        InitializeComponent();
    }
}
