using System;
using System.Collections.ObjectModel;
using System.Linq;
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

        private readonly ObservableCollection<AnalyticsEventViewModel> _faceEvents = new();

        private bool _isStopped;

        /// <summary>
        /// The faces recognized on the session's channel while it ran.
        /// </summary>
        public ObservableCollection<AnalyticsEventViewModel> FaceEvents => _faceEvents;

        public bool IsStopped
        {
            get => _isStopped;
            private set => SetProperty(ref _isStopped, value);
        }

        /// <summary>
        /// A face belongs to a running session of its channel that expects that person.
        /// </summary>
        public bool AcceptAddEvent(FaceDetectedEventViewModel face)
        {
            return !IsStopped && face.Source == Source && face.Timestamp >= Start
                && _events.Any(x => x.PersonId == face.PersonData?.PersonID);
        }

        public void AddFaceEvent(AnalyticsEventViewModel ev)
        {
            _faceEvents.Add(ev ?? throw new ArgumentNullException(nameof(ev)));
        }

        public void Stop()
        {
            IsStopped = true;
        }

        /// <summary>
        /// Puts the changed record in place of the person's one, keeping the person's data.
        /// </summary>
        public void ModifyEvent(ModifyPersonCheckpointEventViewModel modifyEvent)
        {
            var changed = new PersonCheckpointEventViewModel(modifyEvent.ChangedEvent, UnitsSettings);
            var index = _events.ToList().FindIndex(x => x.PersonId == changed.PersonId);
            if (index < 0)
            {
                _events.Add(changed);
                return;
            }
            changed.SetPerson(_events[index].PersonData);
            _events[index] = changed;
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
