using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A class-counting notification: one camera's count that took part in an alarm. Once tied to
    /// its alarm (UpdateAlarmID), Event.ID holds the alarm's ID and EventId its own.
    /// </summary>
    public class ClassCountingNotifyEventViewModel : AnalyticsEventViewModel
    {
        private bool _channelNotFounded;
        private bool _hasAccess;
        private string _eventId;

        public ClassCountingNotifyEventViewModel(ClassCountingNotifyEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings)
        {
            _eventId = @event.EventId;
        }

        private ClassCountingNotifyEvent NotifyEvent => (ClassCountingNotifyEvent)Event;

        public int Value => NotifyEvent.Value;

        public TimeSpan TrackingTime => NotifyEvent.TrackingTime;

        /// <summary>
        /// The camera whose count this is.
        /// </summary>
        public Marker SourceMarker => NotifyEvent.SourceMarker;

        public bool ChannelNotFounded
        {
            get => _channelNotFounded;
            set => SetProperty(ref _channelNotFounded, value);
        }

        public bool HasAccess
        {
            get => _hasAccess;
            set => SetProperty(ref _hasAccess, value);
        }

        public string EventId
        {
            get => _eventId;
            set => SetProperty(ref _eventId, value);
        }

        /// <summary>
        /// Ties the notification to its alarm: its own ID moves to EventId and the alarm's becomes
        /// the event's ID.
        /// </summary>
        public void UpdateAlarmID(string alarmId)
        {
            EventId = Event.ID;
            Event.ID = alarmId;
            OnPropertyChanged(nameof(ID));
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
