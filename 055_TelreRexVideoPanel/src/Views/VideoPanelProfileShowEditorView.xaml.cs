using Catel.Windows.Controls;

namespace TelreRex.VideoPanel.Views;

/// <summary>
/// A profile's timed show list: each entry's panel, seconds and schedule. Given the profile, the control
/// makes its VideoPanelProfileShowEditorViewModel.
/// </summary>
public partial class VideoPanelProfileShowEditorView : UserControl
{
    public VideoPanelProfileShowEditorView()
    {
        InitializeComponent();
    }
}
