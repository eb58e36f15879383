namespace TelreRex.EventHandling.Views;

public partial class EventHandlingSettingsView
{
    public EventHandlingSettingsView()
    {
        InitializeComponent();
    }
}
