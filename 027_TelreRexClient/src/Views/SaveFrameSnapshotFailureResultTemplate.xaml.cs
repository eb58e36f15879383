namespace TelreRex.Client.Views;

/// <summary>
/// The result of a background task, shown by the data template of its view model.
/// </summary>
public partial class SaveFrameSnapshotFailureResultTemplate : Catel.Windows.Controls.UserControl
{
    public SaveFrameSnapshotFailureResultTemplate()
    {
        InitializeComponent();
    }
}
