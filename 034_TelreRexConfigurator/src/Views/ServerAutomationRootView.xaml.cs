namespace TelreRex.Configurator.Views;

/// <summary>
/// The automation page of a server: its events and its macros. Its view model, <c>ServerAutomationRootViewModel</c>, is made from the descriptor that is the data context.
/// </summary>
public partial class ServerAutomationRootView : Catel.Windows.Controls.UserControl
{
    public ServerAutomationRootView()
    {
        InitializeComponent();
    }
}
