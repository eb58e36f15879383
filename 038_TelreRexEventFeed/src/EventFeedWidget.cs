/*
 * Stores the settings of the general event feed: channels, selected event and object types,
 * counts, sizes and flags. At run time the type selections live in Type collections, but they are
 * stored as name lists. OnSerializing writes null when every type the helper offers is selected.
 * The constructor and OnDeserialized turn null back into the helper's full set, and a name list
 * back into types. CanAddEvent drops face detections that carry a recognition.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Catel.Collections;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed;

[DataContract(Namespace = "", Name = "EventFeedWidget")]
public class EventFeedWidget : Widget, IFeedWidget
{
    /// <summary>
    /// The descriptor is not a data member, so OnDeserialized has to create it again.
    /// </summary>
    private WidgetDescriptor _descriptor = new EventFeedWidgetDescriptor();

    [DataMember(Name = "Channels")]
    private ObservableCollection<TrackedAnalyticsChannel> _channels;

    /// <summary>
    /// Filled only by OnSerializing. While the widget is in use, EventTypes and ObjectTypes are the
    /// state that matters.
    /// </summary>
    [DataMember(Name = "EventTypes")]
    private List<string> _eventTypes;

    [DataMember(Name = "ObjectTypes")]
    private List<string> _objectTypes;

    [DataMember(Name = "DeviceListWidth")]
    private double _deviceListWidth = 300;

    public EventFeedWidget()
    {
        _channels = new();
        // No code has set _eventTypes or _objectTypes yet, so a new widget always gets the
        // helper's full lists.
        EventTypes = _eventTypes is null
            ? new(EventFeedHelper.GetEventTypesForEventFeed())
            : new(_eventTypes.ToEventTypes());
        ObjectTypes = _objectTypes is null
            ? new(EventFeedHelper.GetObjectTypesForEventFeed())
            : new(_objectTypes.ToObjectTypes());
        MaxEventCount = 50;
        EventImageSize = 200;
        MaxFaceTrackCount = 5;
        IsAutoAnimating = false;
        IsClassConfidenceShown = false;
        ScheduleId = Guid.Empty.ToString("N");
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _descriptor = new EventFeedWidgetDescriptor();
        _channels ??= new ObservableCollection<TrackedAnalyticsChannel>();
        EventTypes = _eventTypes is null
            ? new(EventFeedHelper.GetEventTypesForEventFeed())
            : new(_eventTypes.ToEventTypes());
        // A null saved list restores the helper's feed object-type list.
        ObjectTypes = _objectTypes is null
            ? new(EventFeedHelper.GetObjectTypesForEventFeed())
            : new(_objectTypes.ToObjectTypes());
        // Non-positive counts and sizes fall back to 50, 200 and 5, the same defaults the
        // constructor uses.
        MaxEventCount = MaxEventCount <= 0 ? 50 : MaxEventCount;
        EventImageSize = EventImageSize <= 0 ? 200 : EventImageSize;
        MaxFaceTrackCount = MaxFaceTrackCount <= 0 ? 5 : MaxFaceTrackCount;
        // A NaN width, or one within double.Epsilon of zero, is reset to 300.
        if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon)
        {
            DeviceListWidth = 300;
        }
    }

    /// <summary>
    /// Example: if the helper offers three event types and all three are selected, null is stored.
    /// If only two are selected, their two names are stored. Object types follow the same rule with
    /// their own converter.
    /// </summary>
    [OnSerializing]
    private void OnSerializing(StreamingContext context)
    {
        var eventAvailableEvents = EventFeedHelper.GetEventTypesForEventFeed();
        var availableObjects = EventFeedHelper.GetObjectTypesForEventFeed();
        var isAvailableEventsSelected = eventAvailableEvents.All(EventTypes.Contains);
        var isAvailableObjectsSelected = availableObjects.All(ObjectTypes.Contains);
        _eventTypes = isAvailableEventsSelected
            ? null
            : EventTypes.Select(AnalyticsEventTypesConverter.ToEventName).ToList();
        _objectTypes = isAvailableObjectsSelected
            ? null
            : ObjectTypes.Select(ObjectTypesConverter.ToObjectName).ToList();
    }

    [DataMember(Name = "MaxEventCount")]
    public int MaxEventCount { get; set; }

    [DataMember(Name = "EventImageSize")]
    public int EventImageSize { get; set; }

    [DataMember(Name = "IsAutoAnimating")]
    public bool IsAutoAnimating { get; set; }

    [DataMember(Name = "IsClassConfidenceShown")]
    public bool IsClassConfidenceShown { get; set; }

    [DataMember(Name = "MaxFaceTrackCount")]
    public int MaxFaceTrackCount { get; set; }

    [DataMember(Name = "ScheduleId")]
    public string ScheduleId { get; set; }

    [DataMember(Name = "IsListViewMode")]
    public bool IsListViewMode { get; set; }

    public override WidgetDescriptor Descriptor => _descriptor;

    public ObservableCollection<TrackedAnalyticsChannel> Channels => _channels;

    /// <summary>
    /// EventTypes and ObjectTypes carry no data contract attribute of their own and are saved only
    /// through the name lists.
    /// </summary>
    public ObservableCollection<Type> EventTypes { get; set; }

    public ObservableCollection<Type> ObjectTypes { get; set; }

    public ObservableCollection<TrackedAnalyticsCondition> Conditions { get; }

    public bool NeedShowAlert { get; set; }

    /// <summary>
    /// The collection is cleared and refilled in place, so anything bound to this
    /// ObservableCollection sees the change without getting a new instance.
    /// </summary>
    public void SetChannels(IEnumerable<TrackedAnalyticsChannel> channels)
    {
        Channels.Clear();
        Channels.AddRange(channels);
    }

    public void SetEventTypes(IEnumerable<Type> eventTypes)
    {
        EventTypes.Clear();
        EventTypes.AddRange(eventTypes);
    }

    public void SetObjectTypes(IEnumerable<Type> objectTypes)
    {
        ObjectTypes.Clear();
        ObjectTypes.AddRange(objectTypes);
    }

    public void SetConditions(IEnumerable<TrackedAnalyticsCondition> conditions)
    {
    }

    /// <summary>
    /// Every event passes except a FaceDetectedEvent whose Recognition is set. For example, a face
    /// with a null Recognition passes, and so does any event that is not a face detection.
    /// </summary>
    public bool CanAddEvent(AnalyticsEvent ev)
    {
        return ev is not FaceDetectedEvent fd || fd.Recognition is null;
    }

    /// <summary>
    /// A new collection is made on each call, and its MaxCount is set to the given count.
    /// </summary>
    public EventsCollection CreateEventsCollection(int count)
    {
        return new EventsCollection()
        {
            MaxCount = count,
        };
    }

    /// <summary>
    /// Unlike the auto-properties above, this raises change notifications through SetProperty.
    /// </summary>
    public double DeviceListWidth
    {
        get => _deviceListWidth;
        set => SetProperty(ref _deviceListWidth, value);
    }
}
