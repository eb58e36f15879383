/*
 * Creates random room control events of four kinds. CreateEvent picks the kind and sets only that
 * kind's own field. Create then adds the timestamp and a random region before returning the event.
 */
#pragma warning disable CS1591

using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;
internal class RandomRoomControl3DEventEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly RoomControlDetectorSettings3D _settings;

    public RandomRoomControl3DEventEventGenerator(RoomControlDetectorSettings3D settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var result = CreateEvent();
        // EventTime and Region are set here rather than in each arm, so every kind receives them
        // the same way.
        result.EventTime = timestamp;
        result.Region = _random.RandomRect();

        return result;
    }

    private FrameEvent CreateEvent()
    {
        // Each value from 0 to 3 maps to one event type. The discard arm returns an
        // ObstacleAppearedEvent without an ObjectID for any other value.
        var choise = _random.RandomPercent(0, 4);
        return choise switch
        {
            0 => new ObstacleAppearedEvent { ObjectID = _random.RandomID() },
            1 => new ObstacleDisappearedEvent { ObjectID = _random.RandomID() },
            2 => new MinObjectViolatedEvent { ObjectCount = _random.RandomPercent(0, 101) },
            3 => new MaxObjectViolatedEvent { ObjectCount = _random.RandomPercent(0, 101) },
            _ => new ObstacleAppearedEvent(),
        };
    }
}
