namespace TelreRex.Configurator.Views;

/// <summary>
/// The server's macros: add, edit and remove. Its view model, <c>ServerMacrosConfigurationsViewModel</c>, is made from the descriptor that is the data context.
/// </summary>
public partial class ServerMacrosConfigurationsView : Catel.Windows.Controls.UserControl
{
    public ServerMacrosConfigurationsView()
    {
        InitializeComponent();
    }
}
