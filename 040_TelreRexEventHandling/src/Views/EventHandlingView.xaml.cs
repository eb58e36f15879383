namespace TelreRex.EventHandling.Views;

public partial class EventHandlingView
{
    public EventHandlingView()
    {
        InitializeComponent();
    }
}
