using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.EventFeed.Tests;

/// <summary>
/// The event feed's type filters as the client's workspace saves and loads its widget: a choice of
/// some types comes back by name, a choice of every available type is saved as none and comes back whole.
/// </summary>
public class EventFeedWidgetTests
{
    [Fact]
    public void ChosenTypesComeBackAfterSavingAndAllTypesStayAll()
    {
        var eventTypes = EventFeedHelper.GetEventTypesForEventFeed();
        var objectTypes = EventFeedHelper.GetObjectTypesForEventFeed();
        var widget = new EventFeedWidget();
        widget.SetEventTypes(eventTypes.Skip(1).Take(2));
        widget.SetObjectTypes(objectTypes.Take(1));

        var loaded = SaveAndLoad(widget);

        Assert.Equal(eventTypes.Skip(1).Take(2), loaded.EventTypes);
        Assert.Equal(objectTypes.Take(1), loaded.ObjectTypes);
        Assert.Equal(eventTypes, SaveAndLoad(new EventFeedWidget()).EventTypes);
    }

    private static EventFeedWidget SaveAndLoad(EventFeedWidget widget)
    {
        var serializer = new DataContractSerializer(typeof(EventFeedWidget));
        using var stream = new MemoryStream();
        serializer.WriteObject(stream, widget);
        stream.Position = 0;
        return (EventFeedWidget)serializer.ReadObject(stream)!;
    }
}
