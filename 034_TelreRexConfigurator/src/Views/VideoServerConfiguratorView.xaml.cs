namespace TelreRex.Configurator.Views;

/// <summary>
/// A video server's configurator: its connection and the pages of its settings. Its view model,
/// <c>VideoServerConfiguratorViewModel</c>, is made from the server that is the data context.
/// </summary>
public partial class VideoServerConfiguratorView : Catel.Windows.Controls.UserControl
{
    public VideoServerConfiguratorView()
    {
        InitializeComponent();
    }
}
