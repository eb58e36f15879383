using TelreRex.Client.SDK;

namespace TelreRex.EventHandling;

/// <summary>
/// The event-handling widget works on the enterprise server's escalated events only.
/// </summary>
public class EventHandlingWidgetDescriptor : WidgetDescriptor
{
    public override Type WidgetType { get; } = typeof(EventHandlingWidget);

    public override string IconName { get; } = "Material.BellAlert";

    public override bool OnlyEnterprise => true;

    public EventHandlingWidgetDescriptor() : base("Обработка событий", "Виджет Обработка событий", "eventHandling")
    {
    }

    public override Widget CreateWidget()
    {
        return new EventHandlingWidget();
    }
}
