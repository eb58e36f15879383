using Catel.Windows.Controls;

namespace TelreRex.VideoPanel.Views;

/// <summary>
/// The widget's events tab in edit mode: the event settings of the widget's profile.
/// The control initializes the view model, which then finds the profile.
/// </summary>
public partial class VideoPanelEventsEditorView : UserControl
{
    public VideoPanelEventsEditorView()
    {
        InitializeComponent();
    }
}
