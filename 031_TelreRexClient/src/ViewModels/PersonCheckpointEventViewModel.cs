using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// One person expected at a checkpoint session: whether and when they were recognized, the
    /// reason of an absence and the person's dictionary record once it is looked up.
    /// </summary>
    public class PersonCheckpointEventViewModel : AnalyticsEventViewModel
    {
        private PersonInfoViewModel _personData;

        public PersonCheckpointEventViewModel(PersonCheckpointEvent @event, MeasurementUnitsSettings unitsSettings)
            : base(@event, unitsSettings)
        {
        }

        public PersonCheckpointEvent CheckpointEvent => (PersonCheckpointEvent)Event;

        public string PersonId => CheckpointEvent.PersonId;

        public string TraceId => CheckpointEvent.TraceId;

        /// <summary>
        /// A person with a trace was recognized at the checkpoint.
        /// </summary>
        public bool HasTraceId => !string.IsNullOrEmpty(TraceId);

        public DateTime RecognitionTime => CheckpointEvent.RecognitionTime;

        public ReasonsAbsence ReasonsAbsence => CheckpointEvent.ReasonsAbsence;

        public string Description => CheckpointEvent.Description;

        public bool Processed => CheckpointEvent.Processed;

        public PersonInfoViewModel PersonData
        {
            get => _personData;
            private set
            {
                if (SetProperty(ref _personData, value))
                    OnPropertyChanged(nameof(PersonDataReadable));
            }
        }

        /// <summary>
        /// The person's name as shown; empty while the person is unknown.
        /// </summary>
        public string PersonDataReadable => PersonData?.Readable ?? string.Empty;

        public void SetPerson(PersonInfoViewModel person)
        {
            PersonData = person;
        }

        private FaceDetectedEventViewModel _faceDetectedViewModel;

        /// <summary>
        /// The recognition that showed the person (loaded by its trace id when the person is opened).
        /// </summary>
        public FaceDetectedEventViewModel FaceDetectedViewModel
        {
            get => _faceDetectedViewModel;
            set => SetProperty(ref _faceDetectedViewModel, value);
        }

        /// <summary>
        /// The operator's correction, saved on the server: the absence's reason and note; the person
        /// counts as processed from now on.
        /// </summary>
        public void ProcessManual(string description, ReasonsAbsence reasonsAbsence, DateTime lastDateChange)
        {
            CheckpointEvent.Description = description;
            CheckpointEvent.ReasonsAbsence = reasonsAbsence;
            CheckpointEvent.LastDateChange = lastDateChange;
            CheckpointEvent.Processed = true;
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(ReasonsAbsence));
            OnPropertyChanged(nameof(Processed));
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
