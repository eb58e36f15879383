/*
 * Holds one compound-events widget's settings and selected conditions, persisted through a data
 * contract. DataContract deserialization skips constructors and field initializers, so the
 * constructor sets defaults for new widgets and OnDeserialized restores them for loaded ones.
 * CanAddEvent filters incoming events against the stored conditions, and SetConditions replaces
 * that list.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Catel.Collections;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.EventFeed;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.CompoundEvents;
[DataContract(Namespace = "", Name = "CompoundEventsWidget")]
public class CompoundEventsWidget : Widget, IFeedWidget
{
    /// <summary>
    /// Channels and conditions are serialized through these fields and exposed only as read-only
    /// collection properties.
    /// </summary>
    [DataMember(Name = "Channels")] private ObservableCollection<TrackedAnalyticsChannel> _channels;
    [DataMember(Name = "Conditions")] private ObservableCollection<TrackedAnalyticsCondition> _conditions;

    [DataMember(Name = "DeviceListWidth")] private double _deviceListWidth = 300.0;
    /// <summary>
    /// Not a data member, so it is rebuilt in OnDeserialized after loading.
    /// </summary>
    private WidgetDescriptor _descriptor = new CompoundEventsWidgetDescriptor();


    [DataMember(Name = "MaxEventCount")] public int MaxEventCount { get; set; }


    [DataMember(Name = "EventImageSize")]
    public int EventImageSize { get; set; }

    [DataMember(Name = "IsAutoAnimating")] public bool IsAutoAnimating { get; set; }

    [DataMember(Name = "IsClassConfidenceShown")]
    public bool IsClassConfidenceShown { get; set; }

    [DataMember(Name = "ScheduleId")]
    public string? ScheduleId { get; set; }

    /// <summary>
    /// These ignored properties hold runtime state only and are not written with the widget.
    /// </summary>
    [IgnoreDataMember]
    public bool NeedShowAlert { get; set; }

    [IgnoreDataMember]
    public int MaxFaceTrackCount { get; set; }

    [IgnoreDataMember]
    public bool IsListViewMode { get; set; }

    [DataMember(Name = "Columns")]
    public ObservableCollection<ColumnSetting> Columns { get; set; }

    [DataMember(Name = "LeftLength")]
    public double LeftLength { get; set; }

    [DataMember(Name = "RightLength")]
    public double RightLength { get; set; }

    public override WidgetDescriptor Descriptor => _descriptor;


    public ObservableCollection<TrackedAnalyticsChannel> Channels => _channels;


    [IgnoreDataMember]
    public ObservableCollection<Type> EventTypes { get; protected set; }


    [IgnoreDataMember]
    public ObservableCollection<Type> ObjectTypes { get; protected set; }

    public ObservableCollection<TrackedAnalyticsCondition> Conditions => _conditions;

    public double DeviceListWidth
    {
        get => _deviceListWidth;
        set => SetProperty(ref _deviceListWidth, value);
    }

    public CompoundEventsWidget()
    {
        _conditions = new ObservableCollection<TrackedAnalyticsCondition>();
        _channels = new ObservableCollection<TrackedAnalyticsChannel>();
        EventTypes = new ObservableCollection<Type> { typeof(GestureConditionEvent) };
        MaxEventCount = 50;
        LeftLength = 1;
        RightLength = 1;
        Columns = new ObservableCollection<ColumnSetting>();
    }

    /// <summary>
    /// Runs after loading, when fields missing from stored data are null or zero.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _descriptor = new CompoundEventsWidgetDescriptor();
        if (_channels == null)
        {
            _channels = new ObservableCollection<TrackedAnalyticsChannel>();
        }

        if (_conditions == null)
        {
            _conditions = new ObservableCollection<TrackedAnalyticsCondition>();
        }

        if (Columns == null)
        {
            Columns = new ObservableCollection<ColumnSetting>();
        }

        // A width that is NaN or zero, such as 0 from an older save without DeviceListWidth, is
        // reset to 300; the reset goes through SetProperty.
        if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon)
        {
            DeviceListWidth = 300.0;
        }

        // Lengths below 1 are raised to 1, so a stored 0 or 0.5 becomes 1, matching the
        // constructor's default.
        if (LeftLength < 1.0)
        {
            LeftLength = 1;
        }

        if (RightLength < 1.0)
        {
            RightLength = 1;
        }

        // EventTypes is not serialized, so it is rebuilt with the single gesture condition event
        // type.
        EventTypes = new ObservableCollection<Type> { typeof(GestureConditionEvent) };
    }

    /// <summary>
    /// Accepts only a GestureConditionEvent whose condition ID matches a stored condition; any
    /// other event type, or an unknown ID, returns false.
    /// </summary>
    public bool CanAddEvent(AnalyticsEvent ev)
    {
        if (ev is not GestureConditionEvent compoundEvent)
        {
            return false;
        }
        return _conditions.FirstOrDefault(x => x.ID == compoundEvent.Condition.ID) != null;
    }
    /// <summary>
    /// The collection's capacity comes from the caller's count, not from MaxEventCount.
    /// </summary>
    public EventsCollection CreateEventsCollection(int count)
    {
        var eventsCollection = new EventsCollection();
        eventsCollection.MaxCount = count;
        return eventsCollection;
    }
    public void SetChannels(IEnumerable<TrackedAnalyticsChannel> channels)
    {
    }
    public void SetEventTypes(IEnumerable<Type> eventTypes)
    {
    }
    public void SetObjectTypes(IEnumerable<Type> objectTypes)
    {
    }
    /// <summary>
    /// Clears and refills the existing collection rather than replacing it, so anything bound to
    /// Conditions sees the new items.
    /// </summary>
    public void SetConditions(IEnumerable<TrackedAnalyticsCondition> conditions)
    {
        Conditions.Clear();
        Conditions.AddRange(conditions);
    }
}
