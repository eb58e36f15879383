/*
 * Stores the settings of the face-recognition feed. Its event-type list is fixed: the constructor
 * and OnDeserialized both set the same five face event types. SetEventTypes and SetObjectTypes
 * ignore their input. Channels, counts, sizes and flags are the only values a user can change and
 * have saved. CanAddEvent admits only face detections and fake-face detections.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Catel.Collections;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed;

[DataContract(Namespace = "", Name = "FaceRecognitionWidget")]
public class FaceRecognitionWidget : Widget, IFeedWidget
{
    /// <summary>
    /// The descriptor is not a data member, so OnDeserialized creates it again after loading.
    /// </summary>
    private WidgetDescriptor _descriptor = new FaceRecognitionWidgetDescriptor();

    [DataMember(Name = "Channels")]
    private ObservableCollection<TrackedAnalyticsChannel> _channels;

    public FaceRecognitionWidget()
    {
        _channels = new();
        // These five face event types are the whole list. Nothing in this class adds to it or
        // removes from it.
        EventTypes = new()
        {
            typeof(FaceDetectedEvent),
            typeof(FaceIdentifiedEvent),
            typeof(FaceNotIdentifiedEvent),
            typeof(FakeFaceDetectedEvent),
            typeof(NoFaceMaskEvent)
        };
        MaxEventCount = 50;
        EventImageSize = 200;
        MaxFaceTrackCount = 5;
        IsAutoAnimating = false;
        IsClassConfidenceShown = false;
        ScheduleId = Guid.Empty.ToString("N");
    }

    /// <summary>
    /// Non-positive counts and sizes are reset to 50, 200 and 5, and a width that is NaN or near
    /// zero to 300. EventTypes is ignored by serialization, so the fixed five are set again here.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _descriptor = new FaceRecognitionWidgetDescriptor();
        _channels ??= new();
        MaxEventCount = MaxEventCount <= 0 ? 50 : MaxEventCount;
        EventImageSize = EventImageSize <= 0 ? 200 : EventImageSize;
        MaxFaceTrackCount = MaxFaceTrackCount <= 0 ? 5 : MaxFaceTrackCount;
        if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon)
        {
            DeviceListWidth = 300;
        }

        EventTypes = new()
        {
            typeof(FaceDetectedEvent),
            typeof(FaceIdentifiedEvent),
            typeof(FaceNotIdentifiedEvent),
            typeof(FakeFaceDetectedEvent),
            typeof(NoFaceMaskEvent)
        };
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

    /// <summary>
    /// Not stored, so a loaded widget starts with this flag false.
    /// </summary>
    [IgnoreDataMember]
    public bool IsListViewMode { get; set; }

    public override WidgetDescriptor Descriptor => _descriptor;

    public bool NeedShowAlert { get; set; }

    public ObservableCollection<TrackedAnalyticsChannel> Channels => _channels;

    [IgnoreDataMember]
    public ObservableCollection<Type> EventTypes { get; private set; }

    [IgnoreDataMember]
    public ObservableCollection<Type> ObjectTypes { get; private set; }

    [IgnoreDataMember]
    public ObservableCollection<TrackedAnalyticsCondition> Conditions { get; }

    /// <summary>
    /// The null check returns without doing anything when no channel collection exists yet.
    /// </summary>
    public void SetChannels(IEnumerable<TrackedAnalyticsChannel> channels)
    {
        if (Channels is not null)
        {
            Channels.Clear();
            Channels.AddRange(channels);
        }
    }

    public void SetEventTypes(IEnumerable<Type> eventTypes)
    {
    }

    public void SetObjectTypes(IEnumerable<Type> objectTypes)
    {
    }

    public void SetConditions(IEnumerable<TrackedAnalyticsCondition> conditions)
    {
    }

    /// <summary>
    /// Type patterns also match subclasses of these two classes. Every other event, including other
    /// face event types, returns false.
    /// </summary>
    public bool CanAddEvent(AnalyticsEvent ev)
    {
        return ev switch
        {
            FaceDetectedEvent => true,
            FakeFaceDetectedEvent => true,
            _ => false
        };
    }

    public EventsCollection CreateEventsCollection(int count)
    {
        return new EventsCollection()
        {
            MaxCount = count
        };
    }

    public double DeviceListWidth
    {
        get => _deviceListWidth;
        set => SetProperty(ref _deviceListWidth, value);
    }

    /// <summary>
    /// DeviceListWidth is saved through this field under the name "DeviceListWidth".
    /// </summary>
    [DataMember(Name = "DeviceListWidth")]
    private double _deviceListWidth = 300;
}
