/*
 * Holds the persisted settings of a multi-camera counting widget, serialized by DataContract:
 * conditions, channels, schedule, layout lengths, columns, image size, event cap and device-list
 * width. The constructor sets defaults. DataContract deserialization runs neither constructors nor
 * field initializers, so OnDeserialized rebuilds whatever comes back null, zero or out of range.
 * CanAddEvent filters incoming events against the stored conditions, and CreateEventsCollection
 * builds the capped collection that an event feed fills.
 */
using Catel.Collections;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;
using TelreRex.EventFeed.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TelreRex.MultiCamera.Core
{
    [DataContract(Name = "MultiCameraWidget", Namespace = "")]
    public class MultiCameraWidget : Widget, IFeedWidget
    {
        [DataMember(Name = "MaxEventCount")]
        public int MaxEventCount { get; set; }

        [DataMember(Name = "EventImageSize")]
        public int EventImageSize { get; set; }

        /// <summary>
        /// The descriptor is not a DataMember, so it is null after loading until OnDeserialized
        /// recreates it.
        /// </summary>
        private WidgetDescriptor _descriptor = new MultiCameraWidgetDescriptor();

        [DataMember(Name = "Conditions")]
        private ObservableCollection<TrackedAnalyticsCondition> _conditions;

        public override WidgetDescriptor Descriptor
        {
            get { return _descriptor; }
        }

        public ObservableCollection<TrackedAnalyticsCondition> Conditions
        {
            get { return _conditions; }
        }

        [DataMember(Name = "ScheduleId")]
        public string ScheduleId { get; set; }

        [DataMember(Name = "LeftLength")]
        public double LeftLength { get; set; }

        [DataMember(Name = "RightLength")]
        public double RightLength { get; set; }

        [DataMember(Name = "Columns")]
        public ObservableCollection<ColumnSetting> Columns { get; set; }

        /// <summary>
        /// The backing field is what gets serialized, and its 300 initializer does not run on
        /// deserialization, so a missing value arrives as 0 and OnDeserialized restores 300.
        /// </summary>
        [DataMember(Name = "DeviceListWidth")]
        private double _deviceListWidth = 300.0d;

        /// <summary>
        /// This property and the four after it carry no DataMember, so they are not saved and come
        /// back as type defaults (false, 0) after loading.
        /// </summary>
        public bool IsListViewMode { get; set; }

        public bool IsAutoAnimating { get; set; }

        public bool IsClassConfidenceShown { get; set; } = false;

        public bool NeedShowAlert { get; set; }

        public int MaxFaceTrackCount { get; set; }

        /// <summary>
        /// The existing collection is refilled in place rather than replaced, so anything bound to
        /// Conditions sees the change.
        /// </summary>
        public void SetConditions(IEnumerable<TrackedAnalyticsCondition> conditions)
        {
            Conditions.Clear();
            Conditions.AddRange(conditions);
        }

        public double DeviceListWidth
        {
            get => _deviceListWidth;
            set
            {
                SetProperty(ref _deviceListWidth, value, nameof(DeviceListWidth));
            }
        }

        [DataMember(Name = "Channels")]
        private ObservableCollection<TrackedAnalyticsChannel> _channels;
        public ObservableCollection<TrackedAnalyticsChannel> Channels
        {
            get => _channels;
        }

        public ObservableCollection<Type> EventTypes { get;  set; }

        public ObservableCollection<Type> ObjectTypes { get;private set; }

        /// <summary>
        /// Refills the channel collection in place, as SetConditions does.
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
        }

        /// <summary>
        /// Alarm events pass only if their ConditionId matches a stored condition; for example, an
        /// alarm for condition X is rejected once X is removed from Conditions. Notify events
        /// always pass, and any other event type is rejected.
        /// </summary>
        public bool CanAddEvent(AnalyticsEvent ev)
        {
            if (ev is ClassCountingAlarmEvent classEvent)
            {
                var condition = _conditions.FirstOrDefault(x => x.ID == classEvent.ConditionId);

                if (condition == null) return false;

                return true;
            }

            if (ev is ClassCountingNotifyEvent)
                return true;

            return false;
        }

        /// <summary>
        /// The given count becomes the new collection's MaxCount.
        /// </summary>
        public EventsCollection CreateEventsCollection(int count)
        {
            MultiCameraEventsCollection eventsCollection = new MultiCameraEventsCollection();
            eventsCollection.MaxCount = count;
            return eventsCollection;
        }

        public MultiCameraWidget()
        {
            _conditions = new ObservableCollection<TrackedAnalyticsCondition>();
            _channels = new ObservableCollection<TrackedAnalyticsChannel>(Array.Empty<TrackedAnalyticsChannel>());
            ObjectTypes = new ObservableCollection<Type>(EventFeedHelper.GetAllObjectTypesForEventFeed());
            LeftLength = 1;
            RightLength = 1;
            MaxEventCount = 50;
            EventImageSize = 200;
            MaxFaceTrackCount = 5;
            NeedShowAlert = false;

            ScheduleId = Guid.Empty.ToString("N");

            // EventTypes is not persisted, so after loading OnDeserialized sets it to a fixed list
            // of the high alarm, low alarm and notify types instead of this list.
            EventTypes = new ObservableCollection<Type>(KnownEventTypes.ClassCountingRelatedEvents);
            Columns = new ObservableCollection<ColumnSetting>();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _descriptor = new MultiCameraWidgetDescriptor();

            if (_channels == null) _channels = new ObservableCollection<TrackedAnalyticsChannel>();

            if (Columns == null)
            {
                Columns = new ObservableCollection<ColumnSetting>();
            }

            if (_conditions == null) _conditions = new ObservableCollection<TrackedAnalyticsCondition>();

            // Only NaN or zero falls back to 300; a negative width is kept as is.
            if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon) DeviceListWidth = 300.0d;

            // Any length below 1 is raised to 1; for example, a missing value of 0 or a stored 0.5
            // both become 1.
            if (LeftLength < 1) LeftLength = 1;
            if (RightLength < 1) RightLength = 1;

            // A zero or negative image size falls back to 200, and the same rule applied to
            // MaxEventCount below restores 50.
            if (EventImageSize <= 0) EventImageSize = 200;

            EventTypes = new ObservableCollection<Type>()
            {
                typeof(ClassCountingHighAlarmEvent),
                typeof(ClassCountingLowAlarmEvent),
                typeof(ClassCountingNotifyEvent),
            };

            // ObjectTypes is not persisted, so it is rebuilt from the helper each time the widget
            // is loaded.
            ObjectTypes = new ObservableCollection<Type>(EventFeedHelper.GetAllObjectTypesForEventFeed());
            if (MaxEventCount<=0)
            {
                MaxEventCount = 50;
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
        }
    }
}
