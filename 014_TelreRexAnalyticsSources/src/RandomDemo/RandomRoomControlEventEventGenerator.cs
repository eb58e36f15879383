/*
 * Generates random room control events. CreateEvent chooses among obstacle appearance, obstacle
 * disappearance, and minimum or maximum object count violations. Create stamps the chosen event
 * with the caller's time and a random region.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
internal class RandomRoomControlEventEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly RoomControlDetectorSettings _settings;

    public RandomRoomControlEventEventGenerator(RoomControlDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var result = CreateEvent();
        result.EventTime = timestamp;
        // Region is drawn for every event kind, whichever branch was taken.
        result.Region = _random.RandomRect();

        return result;
    }

    private FrameEvent CreateEvent()
    {
        // Values 0 to 3 select the four arms below. Any other value falls to the discard arm,
        // which yields an ObstacleAppearedEvent without an ObjectID.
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
