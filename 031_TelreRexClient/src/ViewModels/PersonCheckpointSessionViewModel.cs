using System;
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A checkpoint session of a camera: its time span and the persons it expected, one item each.
    /// </summary>
    public class PersonCheckpointSessionViewModel : AnalyticsEventViewModel
    {
        private readonly ObservableCollection<PersonCheckpointEventViewModel> _events = new();

        public PersonCheckpointSessionViewModel(PersonCheckpointSessionEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings)
        {
            Events = new ReadOnlyObservableCollection<PersonCheckpointEventViewModel>(_events);
        }

        public PersonCheckpointSessionEvent SessionEvent => (PersonCheckpointSessionEvent)Event;

        /// <summary>
        /// The marker of the session's channel as the client knows it (the event may name it
        /// another way).
        /// </summary>
        public Marker ConvertedMarkerOfSource { get; set; }

        public DateTime Start => SessionEvent.Start;

        public DateTime End => SessionEvent.End;

        public bool Processed => SessionEvent.Processed;

        public ReadOnlyObservableCollection<PersonCheckpointEventViewModel> Events { get; }

        public void AddFaceEvent(PersonCheckpointEventViewModel ev)
        {
            if (ev == null)
                throw new ArgumentNullException(nameof(ev));

            _events.Add(ev);
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
