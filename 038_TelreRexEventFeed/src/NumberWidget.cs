/*
 * Serializable base for number-recognition event-feed widgets, holding the channel list, column
 * layout, pane sizes and display limits that DataContract attributes persist. The constructor sets
 * defaults, and OnDeserialized reapplies them, because data-contract deserialization can build the
 * object without running constructors or field initializers; values that are missing, zero or out
 * of range are replaced there. Derived widgets supply their own descriptor, event types and
 * CanAddEvent filter. SetChannels replaces the channel list in place, and CreateEventsCollection
 * builds a capped event list.
 */
using System;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon.Controls;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.ViewModels;
using Catel.Collections;

namespace TelreRex.EventFeed
{
    /// <summary>
    /// Лента событий c распознаванием номеров автомобилей или вагонов
    /// </summary>
    [DataContract(Namespace = "", Name = "NumberWidget")]
    public abstract class NumberWidget : Widget, IFeedWidget
    {
        #region Fields

        /// <summary>
        /// Field initializer; derived widgets override Descriptor and return their own descriptor
        /// instance instead.
        /// </summary>
        private WidgetDescriptor _descriptor = new CarNumberWidgetDescriptor();

        /// <summary>
        /// Backing list exposed read-only through Channels and persisted under the name "Channels".
        /// </summary>
        [DataMember(Name = "Channels")] private ObservableCollection<TrackedAnalyticsChannel> _channels;

        [DataMember(Name = "MaxEventCount")] public int MaxEventCount { get; set; }

        [DataMember(Name = "EventImageSize")] public int EventImageSize { get; set; }

        [DataMember(Name = "IsAutoAnimating")] public bool IsAutoAnimating { get; set; }

        [DataMember(Name = "IsClassConfidenceShown")] public bool IsClassConfidenceShown { get; set; }

        [DataMember(Name = "ScheduleId")] public string ScheduleId { get; set; }

        /// <summary>
        /// Not serialized, so it is not restored from saved data; OnDeserialized brings a
        /// non-positive value back to 5.
        /// </summary>
        [IgnoreDataMember] public int MaxFaceTrackCount { get; set; }

        [IgnoreDataMember] public bool IsListViewMode { get; set; }

        #endregion

        #region Properties

        [DataMember(Name = "Columns")]
        public ObservableCollection<ColumnSetting> Columns { get; set; }

        [DataMember(Name = "LeftLength")]
        public double LeftLength { get; set; }

        [DataMember(Name = "RightLength")]
        public double RightLength { get; set; }

        public override WidgetDescriptor Descriptor => _descriptor;
        public bool NeedShowAlert { get; set; }

        public ObservableCollection<TrackedAnalyticsChannel> Channels => _channels;

        [IgnoreDataMember] public ObservableCollection<Type> EventTypes { get; protected set; }

        [IgnoreDataMember] public ObservableCollection<Type> ObjectTypes { get; protected set; }

        [IgnoreDataMember] public ObservableCollection<TrackedAnalyticsCondition> Conditions { get; }

        #endregion

        protected NumberWidget()
        {
            _channels = new ObservableCollection<TrackedAnalyticsChannel>();
            MaxEventCount = 50;
            EventImageSize = 200;
            MaxFaceTrackCount = 5;
            LeftLength = 1;
            RightLength = 1;

            ScheduleId = Guid.Empty.ToString("N");
            Columns = new ObservableCollection<ColumnSetting>();
        }

        /// <summary>
        /// Ограничение ширины списка оборудования
        /// </summary>
        [DataMember(Name = "DeviceListWidth")]
        private double _deviceListWidth = 300;

        /// <summary>
        /// Goes through SetProperty so bindings see width changes; the persisted value lives in the
        /// field above.
        /// </summary>
        public double DeviceListWidth
        {
            get { return _deviceListWidth; }
            set { SetProperty(ref _deviceListWidth, value, nameof(DeviceListWidth)); }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Reassigned because the field initializer may not have run for an object created by
            // the deserializer.
            _descriptor = new CarNumberWidgetDescriptor();

            if (_channels == null)
            {
                _channels = new ObservableCollection<TrackedAnalyticsChannel>();
            }

            if (Columns == null)
            {
                Columns = new ObservableCollection<ColumnSetting>();
            }

            // Each limit falls back to its constructor default when the stored value is absent or
            // invalid. For example, a saved MaxEventCount of 0 or -3 becomes 50, and a LeftLength
            // of 0.5 becomes 1.
            if (LeftLength < 1) { LeftLength = 1; }
            if (RightLength < 1) { RightLength = 1; }
            if (MaxEventCount <= 0) { MaxEventCount = 50; }
            if (EventImageSize <= 0) { EventImageSize = 200; }
            if (MaxFaceTrackCount <= 0) { MaxFaceTrackCount = 5; }
            // A NaN or zero width (magnitude below double.Epsilon) restores 300; a negative
            // nonzero width passes unchanged.
            if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon) { DeviceListWidth = 300; }
        }

        /// <summary>
        /// Clears and refills the existing collection instead of replacing it, so anything bound to
        /// Channels keeps the same instance and receives its change notifications.
        /// </summary>
        public void SetChannels(System.Collections.Generic.IEnumerable<TrackedAnalyticsChannel> channels)
        {
            if (Channels != null)
            {
                Channels.Clear();
                Channels.AddRange(channels);
            }
        }

        public void SetEventTypes(System.Collections.Generic.IEnumerable<Type> eventTypes)
        {
        }

        public void SetObjectTypes(System.Collections.Generic.IEnumerable<Type> objectTypes)
        {
        }

        public void SetConditions(System.Collections.Generic.IEnumerable<TrackedAnalyticsCondition> conditions)
        {
        }

        /// <summary>
        /// The base accepts every event; the QR-code and wagon widgets narrow this to their own
        /// event classes.
        /// </summary>
        public virtual bool CanAddEvent(AnalyticsEvent ev)
        {
            return true;
        }

        /// <summary>
        /// The cap comes from the count argument, not from MaxEventCount.
        /// </summary>
        public EventsCollection CreateEventsCollection(int count)
        {
            var col = new EventsCollection();
            col.MaxCount = count;
            return col;
        }
    }
}
