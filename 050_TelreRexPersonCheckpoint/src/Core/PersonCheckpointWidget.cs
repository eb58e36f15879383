/*
 * Serializable settings for one person-checkpoint widget. The constructor sets defaults for new
 * widgets, and OnDeserialized repairs loaded instances, because DataContract deserialization does
 * not run constructors or field initializers. Only members marked DataMember are saved. Event
 * types and object types are rebuilt on load, while conditions and the schedule id are left unset.
 * CanAddEvent accepts the same five event types listed in EventTypes, and CreateEventsCollection
 * builds a new events collection with a given maximum count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;
using TelreRex.EventFeed.ViewModels;
using TelreRex.EventFeedCore;
using Catel.Collections;
using Catel.Data;

namespace TelreRex.PersonCheckpoint.Core;

[DataContract(Namespace = "", Name = nameof(PersonCheckpointWidget))]
public class PersonCheckpointWidget : Widget, IFeedWidget
{
    /// <summary>
    /// Not serialized, so OnDeserialized recreates it; the field initializer does not run for
    /// deserialized instances.
    /// </summary>
    private WidgetDescriptor _descriptor = new PersonCheckpointWidgetDescriptor();
    
    public override WidgetDescriptor Descriptor => _descriptor;
    
    [DataMember(Name = "LeftLength")] public double LeftLength { get; set; }
    
    [DataMember(Name = "RightLength")] public double RightLength { get; set; }
    
    [DataMember(Name = "MaxEventCount")] public int MaxEventCount { get; set; }
    
    [DataMember(Name = "EventImageSize")] public int EventImageSize { get; set; }

    [DataMember(Name = "IsAutoAnimating")] public bool IsAutoAnimating { get; set; }

    [DataMember(Name = "MaxFaceTrackCount")] public int MaxFaceTrackCount { get; set; }

    [DataMember(Name = "IsClassConfidenceShown")] public bool IsClassConfidenceShown { get; set; }

    [DataMember(Name = "NeedShowAlert")] public bool NeedShowAlert { get; set; }

    [DataMember(Name = "IsListViewMode")] public bool IsListViewMode { get; set; }

    [DataMember(Name = "Columns")] public ObservableCollection<ColumnSetting>? Columns { get; set; }

    /// <summary>
    /// Saved under Channels, but OnDeserialized replaces it with an empty collection, so stored
    /// channels are not carried into a loaded widget; SetChannels refills it in place.
    /// </summary>
    [DataMember(Name = "Channels")] private ObservableCollection<TrackedAnalyticsChannel> _channels;

    [IgnoreDataMember]
    public string ScheduleId { get; set; }

    [IgnoreDataMember] 
    public ObservableCollection<Type> EventTypes { get; protected set; }

    [IgnoreDataMember] 
    public ObservableCollection<Type> ServiceEventTypes { get; protected set; }
    
    [IgnoreDataMember] 
    public ObservableCollection<Type> ObjectTypes { get; protected set; }
    
    [IgnoreDataMember] 
    public ObservableCollection<TrackedAnalyticsCondition> Conditions { get; }

    /// <summary>
    /// The initializer covers new widgets; OnDeserialized restores 300 when the loaded width is NaN
    /// or zero.
    /// </summary>
    [DataMember(Name = "DeviceListWidth")]
    private double _deviceListWidth = 300;
    public double DeviceListWidth
    {
        get => _deviceListWidth;
        set => SetProperty(ref _deviceListWidth, value);
    }

    /// <summary>
    /// Returns the same instance that SetChannels clears and refills, so anyone holding it sees
    /// those changes.
    /// </summary>
    public ObservableCollection<TrackedAnalyticsChannel> Channels => _channels;

    public PersonCheckpointWidget()
    {
        Conditions = new ObservableCollection<TrackedAnalyticsCondition>(Array.Empty<TrackedAnalyticsCondition>());
        _channels = new ObservableCollection<TrackedAnalyticsChannel>(Array.Empty<TrackedAnalyticsChannel>());
        ObjectTypes = new ObservableCollection<Type>(EventFeedHelper.GetAllObjectTypesForEventFeed());
        // Keep this list identical to the one rebuilt in OnDeserialized and to the cases in
        // CanAddEvent.
        EventTypes = new ObservableCollection<Type>()
        {
            typeof(FaceDetectedEvent),
            typeof(PersonCheckpointSessionEvent),
            typeof(StartPersonCheckpointEvent),
            typeof(StopPersonCheckpointEvent),
            typeof(ModifyPersonCheckpointEvent)
        };

        LeftLength = 1.0;
        RightLength = 1.0;

        MaxEventCount = 100;
        EventImageSize = 200;
        MaxFaceTrackCount = 5;
        IsAutoAnimating = false;

        ScheduleId = Guid.Empty.ToString("N");
        IsListViewMode = true;
        NeedShowAlert = false;

        Columns = new ObservableCollection<ColumnSetting>();
    }

    // Заполняем всякие поля в десериализоанных виджетах

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _descriptor = new PersonCheckpointWidgetDescriptor();
        // Replaces whatever channel list was read, leaving it empty until SetChannels is called.
        _channels = new ObservableCollection<TrackedAnalyticsChannel>();

        // Для BC
        Columns ??= new ObservableCollection<ColumnSetting>();

        // Для BC
        if (LeftLength < 1)
            LeftLength = 1.0;
        // Older saves may lack these members, which then read as zero. Lengths below 1 and counts
        // at or below 0 fall back to the constructor defaults; for example, a stored RightLength
        // of 0.5 becomes 1.0 and a MaxEventCount of 0 becomes 100.
        if (RightLength < 1)
            RightLength = 1.0;
        if (MaxEventCount <= 0)
            MaxEventCount = 100;
        if (EventImageSize <= 0)
            EventImageSize = 200;
        if (MaxFaceTrackCount <= 0)
            MaxFaceTrackCount = 5;

        // List view mode is forced on every load, whatever value was saved.
        IsListViewMode = true;

        // При закрытии панели части может получиться столбец шириной 0.0.
        //  При десериализации Double.NaN, при открытии сплитер не двигается, а xaml считает это число помехой и меняет на 0.0
        // Считаем, что пользователь не может выставить ширину = 0 как угодно, лишь закрыв панель
        if (Double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon)
            DeviceListWidth = 300.0;
        
        // Recomputed here rather than loaded, since the property is marked IgnoreDataMember.
        ObjectTypes = new ObservableCollection<Type>(EventFeedHelper.GetAllObjectTypesForEventFeed());

        EventTypes = new ObservableCollection<Type>()
        {
            typeof(FaceDetectedEvent),
            typeof(PersonCheckpointSessionEvent),
            typeof(StartPersonCheckpointEvent),
            typeof(StopPersonCheckpointEvent),
            typeof(ModifyPersonCheckpointEvent)
        };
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

    public void SetChannels(IEnumerable<TrackedAnalyticsChannel> channels)
    {
        // Clears and then adds, so the given channels fully replace the current ones; an empty
        // argument leaves the list empty.
        if (Channels is not null)
        {
            Channels.Clear();
            Channels.AddRange(channels);
        }
    }
    
    /// <summary>
    /// True only for the five listed types; any other event, including null, falls to the discard
    /// arm and returns false.
    /// </summary>
    public virtual bool CanAddEvent(AnalyticsEvent ev) => ev switch
    {
        FaceDetectedEvent _ => true,
        PersonCheckpointSessionEvent _ => true,
        StartPersonCheckpointEvent _ => true,
        StopPersonCheckpointEvent _ => true,
        ModifyPersonCheckpointEvent _ => true,
        _ => false
    };

    /// <summary>
    /// Each call builds a separate collection, so callers share no state.
    /// </summary>
    public EventsCollection CreateEventsCollection(int count)
        => new PersonCheckpointEventsCollection
        {
            MaxCount = count
        };
}
