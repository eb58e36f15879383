/*
 * Produces random coverall-violation events. CreateEvent picks the concrete type, then Create
 * stamps the caller's time and random object data on it and gives it a fresh Guid.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomCoverallsControlGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly CoverallsControlDetectorSettings _settings;

    public RandomCoverallsControlGenerator(CoverallsControlDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        PersonalControlEvent e = CreateEvent();

        e.EventTime = timestamp;
        e.ObjectID = _random.RandomID();
        e.Region = _random.RandomRect();
        e.ClassConfidence = _random.RandomFloat(0, 1);
        e.ClassType = ObjectClassType.Human;
        // A new Guid is made on every call, so no two events from this generator share an ID.
        e.ID = Guid.NewGuid();

        return e;
    }

    private PersonalControlEvent CreateEvent()
    {
        var type = _random.RandomPercent(0, 2);
        // A result of 0 maps to NoTopCoverallsEvent and 1 to NoBottomCoverallsEvent. Any other
        // value falls to the default arm and also yields NoTopCoverallsEvent.
        return type switch
        {
            0 => new NoTopCoverallsEvent(),
            1 => new NoBottomCoverallsEvent(),
            _ => new NoTopCoverallsEvent()
        };
    }
}
