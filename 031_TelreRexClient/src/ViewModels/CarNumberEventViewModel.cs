/*
 * Presents a car license-plate recognition event and merges later data about the same car into it.
 * Merged events, plate edits and car-dictionary lookups write the number, country, car ID, state
 * and direction into the wrapped CarNumberEvent or into the view model, then raise change
 * notifications for bound properties. Parking, repeated-passage and alarm events are matched to
 * this view model by comparing their trace or cause IDs with ID, so callers can offer each
 * incoming event to every view model. NumberParts splits a matching Russian plate into its main
 * part and its region code.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.ClientCore.ViewModels;

namespace TelreRex.Client.ViewModels
{
    public class CarNumberEventViewModel : NumberEventViewModel
    {
        private bool _isPassesExceeding;
        private CarProperties _carProperties;
        private ParkingViewModel _parkingData;
        private Country _country;
        private CarAlarmViewModel _alarmData;

        public ParkingViewModel ParkingData
        {
            get => _parkingData;
            private set => SetProperty(ref _parkingData, value);
        }

        public bool IsPassesExceeding
        {
            get => _isPassesExceeding;
            set => SetProperty(ref _isPassesExceeding, value);
        }

        private CarNumberEvent CarEvent => (CarNumberEvent) Event;

        public string CarID => CarEvent.CarID;

        public ObjectClassType ClassType => CarEvent.ObjectClassType;

        public CarProperties CarProperties
        {
            get => _carProperties;
            private set => SetProperty(ref _carProperties, value);
        }

        public Country Country
        {
            get => _country;
            private set => SetProperty(ref _country, value);
        }

        public override bool WasEdited => CarEvent.WasEdited;

        /// <summary>
        /// Plain auto-property with no change notification, so each method here that reassigns it
        /// after construction raises OnPropertyChanged for it explicitly.
        /// </summary>
        public NumberParts NumberParts { get; set; }

        public CarAlarmViewModel AlarmData
        {
            get => _alarmData;
            private set => SetProperty(ref _alarmData, value);
        }

        /// <summary>
        /// Country is converted first because NumberParts.Create needs the converted value to
        /// decide whether to try the Russian pattern.
        /// </summary>
        public CarNumberEventViewModel(CarNumberEvent @event, MeasurementUnitsSettings unitsSettings) : base(@event, unitsSettings)
        {
            Country = @event.Country.Convert();
            NumberParts = NumberParts.Create(@event.Number, Country);
        }

        /// <summary>
        /// An incoming event with unknown direction always overwrites the plate data; one with a
        /// known direction does so only when its confidence is at least the current Confidence,
        /// e.g. current 80 and incoming 80 replaces, incoming 79 does not. The update runs before
        /// base.AddEvent, so the comparison uses Confidence as it was before the merge.
        /// </summary>
        public override void AddEvent(AnalyticsEventViewModel ev)
        {
            if (ev is CarNumberEventViewModel carEv)
            {
                if (carEv.Direction is UnknownMoveDirection)
                {
                    UpdateEventInfo(carEv);
                }
                else if (carEv.Confidence >= Confidence)
                {
                    UpdateEventInfo(carEv);
                }
            }

            base.AddEvent(ev);
        }

        private void UpdateEventInfo(CarNumberEventViewModel @event)
        {
            Number = @event.Number;
            Country = @event.Country;
            NumberParts = NumberParts.Create(@event.Number, Country);
            CarEvent.Direction = @event.Direction;
            UpdateEvent(@event.CarProperties);
            OnPropertyChanged(nameof(Number));
            OnPropertyChanged(nameof(Country));
            OnPropertyChanged(nameof(CarProperties));
            OnPropertyChanged(nameof(NumberParts));
            OnPropertyChanged(nameof(Direction));
        }

        /// <summary>
        /// CarID has no backing field of its own, so the new ID is stored on the wrapped event
        /// before bindings are told to re-read it.
        /// </summary>
        private void SetCarID(string newCarID)
        {
            CarEvent.CarID = newCarID;
            OnPropertyChanged(nameof(CarID));
        }

        public override void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// SetCarID runs first so that the null check at the end sees the new ID. An appearance
        /// with a null CarID clears CarProperties, while a non-null one keeps the old properties
        /// until SetSpecificPropertiesAsync or UpdateEvent(CarProperties) replaces them.
        /// </summary>
        public void UpdateEvent(LicensePlateAppearance appearance)
        {
            if (appearance is null)
            {
                throw new ArgumentNullException(nameof(appearance));
            }

            SetCarID(appearance.CarID);
            SetState(appearance.State);

            CarEvent.WasEdited = appearance.WasModified;
            CarEvent.Number = appearance.Number;
            CarEvent.Direction = appearance.Direction;
            CarEvent.Country = appearance.Country;

            Country = appearance.Country.Convert();
            Number = appearance.Number;
            NumberParts = NumberParts.Create(appearance.Number, Country);

            OnPropertyChanged(nameof(Number));
            OnPropertyChanged(nameof(WasEdited));
            OnPropertyChanged(nameof(Direction));
            OnPropertyChanged(nameof(Country));
            OnPropertyChanged(nameof(NumberParts));

            if (CarID == null)
            {
                CarProperties = null;
            }
        }

        public void OnParking(ParkingEvent ev, IAnalyticsEventsFactory analyticsEventsFactory)
        {
            string enterEvID = ev.Enter?.TraceID;
            string exitEvID = ev.Exit?.TraceID;

            // A ParkingData with the same parking ID passes this guard, so the exit update of the
            // tracked parking replaces its entry-only view.
            if (ParkingData != null && ParkingData.ID != ev.ID)
            {
                // Пропускаем новую парковку, пока эта не завершилась
                // Если дождёмся выезда - покажем зелёную попавшую в регион стоянку
                return;
            }

            // This car event is the entry pass: a copy with Exit cleared is shown, so only the
            // entry half appears even if the parking event already carries an exit. If ID matches
            // both trace IDs, this branch wins.
            if (ID == enterEvID)
            {
                var pe = new ParkingEnterEvent(ev.Source, ev.OriginalSource)
                {
                    ID = ev.ID,
                    Timestamp = ev.Timestamp,
                    ParkingID = ev.ParkingID,
                    Number = ev.Number,
                    Country = ev.Country,
                    Enter = ev.Enter,
                    Exit = null,
                    Region = ev.Region,
                    Frame = ev.Frame,
                    Scene = ev.Scene
                };

                ParkingData =
                    analyticsEventsFactory.CreateParkingViewModel(pe, Models.Analytics.EventContext.Realtime,
                        CarProperties);
            }
            else if (ID == exitEvID)
            {
                ParkingData =
                    analyticsEventsFactory.CreateParkingViewModel(ev, Models.Analytics.EventContext.Realtime, CarProperties);
            }
            else
            {
                // The parking does not involve this car event; after the guard any earlier data
                // can only belong to this same parking, and it is dropped.
                ParkingData = null;
            }
        }

        /// <summary>
        /// Takes the flag from the event, so a matching event can also reset it to false; the
        /// string overload below can only set it.
        /// </summary>
        public void OnRepeatedPassage(PassageExceededEvent ev)
        {
            if (ID == ev.TraceId)
            {
                IsPassesExceeding = ev.IsRepeatedPassage;
            }
        }

        public void OnRepeatedPassage(string traceId)
        {
            if (ID == traceId)
            {
                IsPassesExceeding = true;
            }
        }

        /// <summary>
        /// Looks up dictionary properties only for a recognised plate with a car ID; otherwise
        /// CarProperties is cleared. After ConfigureAwait(false) the assignment and its
        /// notification may run off the caller's synchronization context.
        /// </summary>
        public async Task SetSpecificPropertiesAsync(ICarsDictionaryService carsDictionaryService)
        {
            if (carsDictionaryService == null)
            {
                throw new ArgumentNullException(nameof(carsDictionaryService));
            }

            if (CarID != null && State == RecognitionStates.Recognized)
            {
                var properties = await carsDictionaryService.FindCarAsync(CarID, OriginalSource).ConfigureAwait(false);
                CarProperties = properties;
            }
            else
            {
                CarProperties = null;
            }
        }

        /// <summary>
        /// CarID follows the properties' ID, so passing null clears both the ID and the properties.
        /// </summary>
        public void UpdateEvent(CarProperties newProperties)
        {
            SetCarID(newProperties?.ID);
            CarProperties = newProperties;
        }

        private void SetRecognized()
        {
            SetState(RecognitionStates.Recognized);
        }

        private void SetState(RecognitionState state)
        {
            CarEvent.State = state;
            OnPropertyChanged(nameof(State));
        }

        /// <summary>
        /// Forces the Recognized state first so the lookup's state check passes; CarProperties is
        /// still cleared when CarID is null.
        /// </summary>
        public Task RefreshAsync(ICarsDictionaryService carsDictionaryService)
        {
            SetRecognized();
            return SetSpecificPropertiesAsync(carsDictionaryService);
        }

        /// <summary>
        /// Alarms caused by another event are ignored, and alarms that are not CarAlarmEvent leave
        /// AlarmData unchanged.
        /// </summary>
        public async Task AddAlarmDataAsync(AlarmEvent alarmEvent, IAnalyticsEventsFactory analyticsEventsFactory)
        {
            if (alarmEvent.CauseEventID != ID)
            {
                return;
            }

            if (alarmEvent is CarAlarmEvent carAlarmEvent)
            {
                CarAlarmViewModel ad = await analyticsEventsFactory
                    .CreateCarAlarmViewModelAsync(carAlarmEvent)
                    .ConfigureAwait(false);
                AlarmData = ad;
            }
        }
    }
    
    public partial class NumberParts
    {
        /// <summary>
        /// Anchored at both ends: one letter, three digits, two letters, then a 2- or 3-digit
        /// region; each letter class holds a fixed set of Cyrillic letters and their Latin
        /// lookalikes in both cases, so mixed-script input still matches.
        /// </summary>
        [GeneratedRegex("^(?<number>[АВЕКМНОРСТУХавекмнорстухABEKMHOPCTYXabekmhopctyx]{1}[0-9]{3}[АВЕКМНОРСТУХавекмнорстухABEKMHOPCTYXabekmhopctyx]{2})(?<region>[0-9]{2,3})$")]
        private static partial Regex DefaultRussianNumber();

        public bool IsDefault { get; }
        
        
        public string LeftPart { get; }
        
        public string RightPart { get; }

        private NumberParts(string leftPart, string rightPart, bool isDefault)
        {
            LeftPart = leftPart;
            RightPart = rightPart;
            IsDefault = isDefault;
        }

        /// <summary>
        /// Other countries, and Russian numbers that don't fit the pattern, keep the whole number
        /// in LeftPart with IsDefault false. Example for Ru: "А123ВС77" gives "А123ВС" and "77",
        /// "А123ВС777" gives region "777", and "А123В77" fails and stays whole.
        /// </summary>
        public static NumberParts Create(string number, Country country)
        {
            if (country != Countries.Ru)
                return new NumberParts(number, string.Empty, false);

            var match = DefaultRussianNumber().Match(number);
            if (!match.Success)
                return new NumberParts(number, string.Empty, false);
            
            var leftPart = match.Groups["number"].Value;
            var rightPart = match.Groups["region"].Value;
            return new NumberParts(leftPart, rightPart, true);
        }

        /// <summary>
        /// Drops the trailing region, e.g. "А123ВС77" with "77" gives "А123ВС"; a region longer
        /// than s makes the range throw.
        /// </summary>
        private static string GetNumberWithoutRegion(string s, string region)
        {
            return s[..(s.Length - region.Length)];
        }

        /// <summary>
        /// Scanning from the end, returns the last three characters when all are digits, exactly
        /// two trailing digits when a non-digit precedes them, and empty otherwise. Traces:
        /// "А123ВС177" gives "177", "А123ВС77" gives "77", "АВ7" gives "" at the break, and "12"
        /// gives "" because the loop ends without meeting a non-digit.
        /// </summary>
        private static string GetRegion(string s)
        {
            var result = string.Empty;
            for (int i = s.Length - 1; i >= 0; i--)
            {
                var charIndex = s.Length - i;
                var c = s[i];
                if (!char.IsDigit(c))
                {
                    if (charIndex > 2)
                    {
                        return result;
                    }

                    break;
                }

                result = c + result;
                if (charIndex == 3)
                {
                    return result;
                }
            }

            return string.Empty;
        }
    }
}
