namespace TelreRex.Configurator.Views;

/// <summary>
/// The events that run macros: users', timers', cameras' and camera pins'. Its view model, <c>ServerEventsConfigurationsViewModel</c>, is made from the descriptor that is the data context.
/// </summary>
public partial class ServerEventsConfigurationsView : Catel.Windows.Controls.UserControl
{
    public ServerEventsConfigurationsView()
    {
        InitializeComponent();
    }
}
