using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelImagesSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelImagesSource : UserControl
{
    public EditChannelImagesSource()
    {
        InitializeComponent();
    }
}
