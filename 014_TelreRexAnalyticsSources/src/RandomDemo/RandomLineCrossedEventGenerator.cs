/*
 * Creates random line-crossed events. A coin flip chooses in or out, and LineID is drawn with the
 * arguments 0 and 5 alongside a random object id and region.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomLineCrossedEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly CrossLineDetectorSettings _settings;

    public RandomLineCrossedEventGenerator(CrossLineDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        // Both types derive from LineEvent, so the shared fields are assigned after the choice.
        LineEvent e = _random.RandomBoolean()
            ? new LineCrossedInEvent()
            : new LineCrossedOutEvent();

        e.EventTime = timestamp;
        e.LineID = _random.RandomPercent(0, 5);
        e.ObjectID = _random.RandomID();
        e.Region = _random.RandomRect();

        return e;
    }
}
