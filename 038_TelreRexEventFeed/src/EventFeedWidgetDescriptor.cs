/*
 * Describes the general event feed to the client with a title, a description, the key string
 * "eventFeed", an icon name and a factory that returns a new EventFeedWidget.
 */
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed;

public class EventFeedWidgetDescriptor : WidgetDescriptor
{
    public override Type WidgetType { get; } = typeof(EventFeedWidget);

    public override string IconName { get; } = "Material.Buffer";

    public EventFeedWidgetDescriptor() : base("События видеоаналитики", "Виджет События видеоаналитики", "eventFeed")
    {
    }

    public override Widget CreateWidget()
    {
        return new EventFeedWidget();
    }
}
