namespace TelreRex.Client.Views;

/// <summary>
/// The result of a background task, shown by the data template of its view model.
/// </summary>
public partial class MkvExportSuccessResultTemplate : Catel.Windows.Controls.UserControl
{
    public MkvExportSuccessResultTemplate()
    {
        InitializeComponent();
    }
}
