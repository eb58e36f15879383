namespace TelreRex.EventHandling.Views;

public partial class EventHandlingWidgetView
{
    public EventHandlingWidgetView()
    {
        InitializeComponent();
    }
}
