/*
 * Creates random 3D violation events. CreateEvent chooses one of six types: maximum or minimum
 * volume, area or height. Create then fills in the timestamp, a random region, a random value and
 * a new GUID.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
public class VolumeDetectorEventGenerator : IRandomEventGenerator
{
    public TimeSpan TimeForEvent { get; set; }

    private readonly RandomThings _random;
    private readonly VolumeDetectorSettings3D _settings;

    public VolumeDetectorEventGenerator(VolumeDetectorSettings3D settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var result = CreateEvent();
        result.EventTime = timestamp;
        result.Region = _random.RandomRect();
        // Value comes from RandomPercent with bounds 0 and 2000. The same range applies to all six
        // kinds, whichever measure the event reports.
        result.Value = _random.RandomPercent(0, 2000);
        result.ID = Guid.NewGuid();

        return result;
    }

    Data3DViolatedEvent CreateEvent()
    {
        // The discard arm returns MinHeightViolatedEvent for any value outside 0 to 5, the same
        // type that value 5 produces.
        var choise = _random.RandomPercent(0, 6);
        return choise switch
        {
            0 => new MaxVolumeViolatedEvent(),
            1 => new MinVolumeViolatedEvent(),
            2 => new MaxAreaViolatedEvent(),
            3 => new MinAreaViolatedEvent(),
            4 => new MaxHeightViolatedEvent(),
            5 => new MinHeightViolatedEvent(),
            _ => new MinHeightViolatedEvent(),
        };
    }
}
