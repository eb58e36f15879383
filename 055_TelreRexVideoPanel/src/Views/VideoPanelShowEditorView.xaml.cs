using Catel.Windows.Controls;

namespace TelreRex.VideoPanel.Views;

/// <summary>
/// The widget's show tab in edit mode: the timed show list of the widget's profile.
/// The control initializes the view model, which then finds the profile.
/// </summary>
public partial class VideoPanelShowEditorView : UserControl
{
    public VideoPanelShowEditorView()
    {
        InitializeComponent();
    }
}
