/*
 * Presents a face detection event and folds later detections of the same face into it. Each merged
 * detection adds a sample to the estimation and attribute aggregators, which are created on the
 * first non-empty sample, and may replace the recognition result and person data together as a
 * pair. Fake-face events only set IsFake, and person details come from a dictionary lookup keyed
 * by the recognised person ID. FixImpersonate, SetMask and MarkAsModified apply manual
 * corrections, flagged through HasBeenFixed.
 */
using System.Threading.Tasks;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public class FaceDetectedEventViewModel : ChainingEventViewModel
    {
        private FaceAttributesViewModel _attributes;
        private FaceEstimationViewModel _estimation;
        private FaceRecognitionData _recognition;
        private PersonInfoViewModel _personData;
        private bool _hasBeenFixed;
        private bool _isFake;

        public bool IsFake
        {
            get => _isFake;
            private set => SetProperty(ref _isFake, value);
        }

        public FaceAttributesViewModel Attributes
        {
            get => _attributes;
            private set => SetProperty(ref _attributes, value);
        }

        public FaceEstimationViewModel Estimation
        {
            get => _estimation;
            private set => SetProperty(ref _estimation, value);
        }

        public FaceRecognitionData Recognition
        {
            get => _recognition;
            private set => SetProperty(ref _recognition, value);
        }

        public PersonInfoViewModel PersonData
        {
            get => _personData;
            private set => SetProperty(ref _personData, value);
        }

        public bool HasBeenFixed
        {
            get => _hasBeenFixed;
            private set => SetProperty(ref _hasBeenFixed, value);
        }

        public FaceDetectedEventViewModel(FaceDetectedEvent @event, MeasurementUnitsSettings unitsSettings) :
            base(@event, unitsSettings, @event.Confidence)
        {
            Recognition = @event.Recognition;
            // Adds 100 when recognition was attempted, e.g. 70 becomes 170; this first event's
            // estimation and attributes then become the first samples.
            Confidence += Recognition?.Attempted == true ? 100 : 0;
            AddEstimation(@event.Estimation);
            AddAttributes(@event.Attributes);
        }

        /// <summary>
        /// Fake and no-mask events are consumed here and never reach the base chain. Face
        /// detections go to base first, then contribute their estimation and attribute samples and
        /// their recognition.
        /// </summary>
        public override void AddEvent(AnalyticsEventViewModel ev)
        {
            if (ev.Event is FakeFaceDetectedEvent)
            {
                MarkAsFake();
                return;
            }
            if (ev.Event is NoFaceMaskEvent)
            {
                return;
            }

            base.AddEvent(ev);

            if (ev is FaceDetectedEventViewModel otherVm)
            {
                if (ev.Event is FaceDetectedEvent faceEvent)
                {
                    AddEstimation(faceEvent.Estimation);
                    AddAttributes(faceEvent.Attributes);
                }

                // Используем более позднее значение,
                // т.к. повторное распознавание более актуально.
                SetRecognition(otherVm);
            }
        }

        /// <summary>
        /// Takes the other recognition when there is none yet, when its Match is at least as high,
        /// or when it names a person even with a lower Match; a null one is ignored. Example:
        /// current Match 80 and other Match 60 without PersonID keeps the current; with a PersonID
        /// it replaces it. PersonData moves together with the recognition so the two stay paired.
        /// </summary>
        private void SetRecognition(FaceDetectedEventViewModel otherVm)
        {
            var recognition = otherVm.Recognition;
            var personData = otherVm.PersonData;
            if (recognition == null)
            {
                return;
            }

            if (Recognition == null
                || recognition.Match >= Recognition.Match
                || recognition.PersonID != null)
            {
                Recognition = recognition;
                PersonData = personData;
            }
        }

        /// <summary>
        /// PersonData becomes null when no person is recognised; the service is only called when a
        /// PersonID exists.
        /// </summary>
        public async Task SetSpecificPropertiesAsync(IPersonsDictionaryService personsDictionaryService)
        {
            var personData = await GetPersonDataAsync(personsDictionaryService).ConfigureAwait(false);
            PersonData = personData;
        }

        private Task<PersonInfoViewModel> GetPersonDataAsync(IPersonsDictionaryService personsDictionaryService)
        {
            var personId = Recognition?.PersonID;
            if (personId == null)
            {
                return Task.FromResult<PersonInfoViewModel>(null);
            }

            return personsDictionaryService.GetPersonDataAsync(personId, OriginalSource,true);
        }

        /// <summary>
        /// Samples without a mask value are skipped, so they neither create the aggregator nor
        /// count toward its ten-sample cap.
        /// </summary>
        private void AddAttributes(FaceAttributesData attributes)
        {
            if (attributes == null)
            {
                return;
            }

            if (IsEmpty(attributes))
            {
                return;
            }

            if (Attributes == null)
            {
                Attributes = new FaceAttributesViewModel();
            }

            Attributes.AddAttributes(attributes);
        }

        /// <summary>
        /// Only a sample with zero age, unknown emotion and unknown gender is skipped; any one
        /// known field lets the whole sample in, including a zero age that then enters the average.
        /// </summary>
        private void AddEstimation(FaceEstimationData estimation)
        {
            if (estimation == null)
            {
                return;
            }

            if (IsEmpty(estimation))
            {
                return;
            }

            if (Estimation == null)
            {
                Estimation = new FaceEstimationViewModel();
            }

            Estimation.AddEstimation(estimation);
        }

        private static bool IsEmpty(FaceAttributesData attributes)
        {
            return !attributes.IsInMask.HasValue;
        }

        private static bool IsEmpty(FaceEstimationData estimation)
        {
            return estimation.Age == 0 && estimation.Emotion == Emotion.Unknown && estimation.Gender == Gender.Unknown;
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// A given person gets Match 100; a null person clears PersonID but keeps the previous
        /// Match, or 0 without prior recognition. Attempted is carried over. E.g. prior Match 65
        /// and a null person yield PersonID null, Match 65.
        /// </summary>
        public void FixImpersonate(PersonInfoViewModel person)
        {
            HasBeenFixed = true;
            var personId = person?.PersonID;
            var match = person != null ? 100 :
                Recognition != null ? Recognition.Match : 0;

            Recognition = new FaceRecognitionData(personId, match, Recognition?.Attempted == true);
            PersonData = person;
        }

        /// <summary>
        /// Writes the verdict directly, bypassing the sample counts; a later AddAttributes with a
        /// known value recomputes IsInMask from the counts and overwrites it.
        /// </summary>
        public void SetMask(bool? isInMask)
        {
            if (Attributes == null)
            {
                Attributes = new FaceAttributesViewModel();
            }

            Attributes.IsInMask = isInMask;
        }

        public void MarkAsFake()
        {
            IsFake = true;
        }
        
        /// <summary>
        /// Flags a manual change without touching recognition or person data.
        /// </summary>
        public void MarkAsModified()
        {
            HasBeenFixed = true;
        }
    }
}
