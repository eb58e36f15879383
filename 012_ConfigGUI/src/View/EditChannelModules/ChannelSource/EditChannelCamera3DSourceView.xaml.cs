using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelCamera3DSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelCamera3DSourceView : UserControl
{
    public EditChannelCamera3DSourceView()
    {
        InitializeComponent();
    }
}
