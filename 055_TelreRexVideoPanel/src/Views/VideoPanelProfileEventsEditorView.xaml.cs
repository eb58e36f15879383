using Catel.Windows.Controls;

namespace TelreRex.VideoPanel.Views;

/// <summary>
/// A profile's event settings: the entries (channel, pin or empty) and the selected one's source, event
/// type, groups, schedule and panel. Given the profile, the control makes its
/// VideoPanelProfileEventsEditorViewModel.
/// </summary>
public partial class VideoPanelProfileEventsEditorView : UserControl
{
    public VideoPanelProfileEventsEditorView()
    {
        InitializeComponent();
    }
}
