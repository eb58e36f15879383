using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelFileSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelFileSource : UserControl
{
    public EditChannelFileSource()
    {
        InitializeComponent();
    }
}
