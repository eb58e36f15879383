namespace TelreRex.Client.Views;

/// <summary>
/// The workspace editor, shown in the main window while its workspace is in edit mode.
/// </summary>
public partial class WorkspaceEditorView : Catel.Windows.Controls.UserControl
{
    public WorkspaceEditorView()
    {
        InitializeComponent();
    }
}
