using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.EventHandling;

/// <summary>
/// The saved settings of an event-handling widget: how many live and history events it keeps and
/// the size of their pictures.
/// </summary>
[DataContract(Namespace = "", Name = "EventHandlingWidget")]
public class EventHandlingWidget : Widget
{
    private WidgetDescriptor _descriptor = new EventHandlingWidgetDescriptor();

    public EventHandlingWidget()
    {
        MaxEventCount = 50;
        MaxHistoryCount = 50;
        EventImageSize = 200;
        HistoryEventImageSize = 200;
    }

    /// <summary>
    /// Deserialization skips the constructor: the descriptor is set again.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context) => _descriptor = new EventHandlingWidgetDescriptor();

    [DataMember(Name = "MaxEventCount")]
    public int MaxEventCount { get; set; }

    [DataMember(Name = "MaxHistoryCount")]
    public int MaxHistoryCount { get; set; }

    [DataMember(Name = "EventImageSize")]
    public int EventImageSize { get; set; }

    [DataMember(Name = "HistoryEventImageSize")]
    public int HistoryEventImageSize { get; set; }

    public override WidgetDescriptor Descriptor => _descriptor;
}
