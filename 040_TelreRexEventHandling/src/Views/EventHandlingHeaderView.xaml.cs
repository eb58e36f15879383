namespace TelreRex.EventHandling.Views;

public partial class EventHandlingHeaderView
{
    public EventHandlingHeaderView()
    {
        InitializeComponent();
    }
}
