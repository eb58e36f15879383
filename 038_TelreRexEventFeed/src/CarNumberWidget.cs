/*
 * Stores the settings of the car-plate widget and keeps its EventTypes list in step with the
 * toggle properties. A new widget starts with recognized, unrecognized and detected-car events.
 * Each toggle setter adds or removes its event types only when SetProperty returns true. After
 * loading, OnDeserialized rebuilds the list from the restored flags. Counts, sizes and widths that
 * come back zero, negative or NaN are reset to the constructor's defaults.
 */
using System.Runtime.Serialization;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed;

[DataContract(Namespace = "", Name = "CarNumberWidget")]
public class CarNumberWidget : NumberWidget
{
    /// <summary>
    /// The descriptor is not a data member, so OnDeserialized creates it again after loading.
    /// </summary>
    private WidgetDescriptor _descriptor = new CarNumberWidgetDescriptor();

    /// <summary>
    /// A new widget lists recognized-plate, unrecognized-plate and detected-car events. Other kinds
    /// join through the toggle properties below.
    /// </summary>
    public CarNumberWidget()
    {
        // The nullable show-fields are set explicitly so that a new widget matches what the
        // getters report for a missing value.
        _showNotRecognized = true;
        _showNotFound = true;
        EventTypes =
        [
            typeof(CarNumberRecognizedEvent),
            typeof(CarNumberUnrecognizedEvent),
            typeof(CarDetectedEvent)
        ];
        MaxEventCount = 50;
        EventImageSize = 200;
        MaxFaceTrackCount = 5;
        LeftLength = 1;
        RightLength = 1;
        Columns = new();
    }

    /// <summary>
    /// Repairs restored values. LeftLength and RightLength are raised to at least 1, so 0 or -3
    /// becomes 1. MaxEventCount, EventImageSize and MaxFaceTrackCount at zero or below return to
    /// 50, 200 and 5.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _descriptor = new CarNumberWidgetDescriptor();

        Columns ??= new();
        LeftLength = LeftLength < 1 ? 1 : LeftLength;
        RightLength = RightLength < 1 ? 1 : RightLength;
        MaxEventCount = MaxEventCount <= 0 ? 50 : MaxEventCount;
        EventImageSize = EventImageSize <= 0 ? 200 : EventImageSize;
        MaxFaceTrackCount = MaxFaceTrackCount <= 0 ? 5 : MaxFaceTrackCount;
        // A width that is NaN, or within double.Epsilon of zero such as a stored 0.0, is reset to
        // 300.
        if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon)
        {
            DeviceListWidth = 300;
        }

        // The list is rebuilt from scratch in flag order, so recognized-plate events are always
        // present. Example: parking on, rules off, and both show flags missing from the data gives
        // recognized, parking enter, parking exit, unrecognized, detected.
        EventTypes =
        [
            typeof(CarNumberRecognizedEvent)
        ];
        if (IsParkingEnabled)
        {
            EventTypes.Add(typeof(ParkingEnterEvent));
            EventTypes.Add(typeof(ParkingExitEvent));
        }
        if (IsRepeatedPassageEnabled)
        {
            EventTypes.Add(typeof(PassageExceededEvent));
        }
        if (IsRulesEnabled)
        {
            EventTypes.Add(typeof(CarAlarmEvent));
        }
        // ShowNotRecognized and ShowNotFound read a missing stored value as true, so older data
        // without these members still lists those events.
        if (ShowNotRecognized)
        {
            EventTypes.Add(typeof(CarNumberUnrecognizedEvent));
        }
        if (ShowNotFound)
        {
            EventTypes.Add(typeof(CarDetectedEvent));
        }
    }

    /// <summary>
    /// Every data member name matches its property name, which keeps the stored names independent
    /// of the field names.
    /// </summary>
    [DataMember(Name = "IsParkingEnabled")]
    private bool _isParkingEnabled;
    [DataMember(Name = "IsRepeatedPassageEnabled")]
    private bool _isRepeatedPassageEnabled;
    [DataMember(Name = "IsRulesEnabled")]
    private bool _isRulesEnabled;
    [DataMember(Name = "OnlyAlarmCar")]
    private bool _onlyAlarmCar;
    /// <summary>
    /// These two are nullable so a stored document lacking them loads as null rather than false.
    /// </summary>
    [DataMember(Name = "ShowNotRecognized")]
    private bool? _showNotRecognized;
    [DataMember(Name = "ShowNotFound")]
    private bool? _showNotFound;


    public override WidgetDescriptor Descriptor => _descriptor;

    public bool IsParkingEnabled
    {
        get => _isParkingEnabled;
        set
        {
            // The list is touched only when SetProperty returns true. Parking owns two event
            // types, enter and exit, which are always added or removed together.
            if (SetProperty(ref _isParkingEnabled, value))
            {
                if (IsParkingEnabled)
                {
                    EventTypes.Add(typeof(ParkingEnterEvent));
                    EventTypes.Add(typeof(ParkingExitEvent));
                }
                else
                {
                    EventTypes.Remove(typeof(ParkingEnterEvent));
                    EventTypes.Remove(typeof(ParkingExitEvent));
                }
            }
        }
    }

    public bool IsRepeatedPassageEnabled
    {
        get => _isRepeatedPassageEnabled;
        set
        {
            if (SetProperty(ref _isRepeatedPassageEnabled, value))
            {
                if (IsRepeatedPassageEnabled)
                {
                    EventTypes.Add(typeof(PassageExceededEvent));
                }
                else
                {
                    EventTypes.Remove(typeof(PassageExceededEvent));
                }
            }
        }
    }

    public bool IsRulesEnabled
    {
        get => _isRulesEnabled;
        set
        {
            if (SetProperty(ref _isRulesEnabled, value))
            {
                if (IsRulesEnabled)
                {
                    EventTypes.Add(typeof(CarAlarmEvent));
                }
                else
                {
                    EventTypes.Remove(typeof(CarAlarmEvent));
                }
            }
        }
    }

    /// <summary>
    /// This flag has no effect on EventTypes; it is only stored and raised through SetProperty.
    /// </summary>
    public bool OnlyAlarmCar
    {
        get => _onlyAlarmCar;
        set => SetProperty(ref _onlyAlarmCar, value);
    }

    public bool ShowNotRecognized
    {
        // Null falls back to true, so the add/remove branch below runs on the nullable field's
        // effective value.
        get => _showNotRecognized ?? true;
        set
        {
            if (SetProperty(ref _showNotRecognized, value))
            {
                if (ShowNotRecognized)
                {
                    EventTypes.Add(typeof(CarNumberUnrecognizedEvent));
                }
                else
                {
                    EventTypes.Remove(typeof(CarNumberUnrecognizedEvent));
                }
            }
        }
    }

    public bool ShowNotFound
    {
        get => _showNotFound ?? true;
        set
        {
            if (SetProperty(ref _showNotFound, value))
            {
                if (ShowNotFound)
                {
                    EventTypes.Add(typeof(CarDetectedEvent));
                }
                else
                {
                    EventTypes.Remove(typeof(CarDetectedEvent));
                }
            }
        }
    }

    /// <summary>
    /// The test is by class alone: any plate, parking, passage-exceeded or alarm event passes
    /// whichever toggles are on. Everything else returns false.
    /// </summary>
    public override bool CanAddEvent(AnalyticsEvent ev)
    {
        return ev is CarNumberEvent or ParkingEvent or PassageExceededEvent or CarAlarmEvent;
    }
}
