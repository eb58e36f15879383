/*
 * Generates random intrusion entered or exited events for a Human object. Each call draws the area
 * ID with the arguments 0 and 5 and a fresh object id.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomIntrusionEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly IntrusionDetectorSettings _settings;

    public RandomIntrusionEventGenerator(IntrusionDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        AreaEvent e = _random.RandomBoolean()
            ? new IntrusionEnteredEvent()
            : new IntrusionExitedEvent();

        e.EventTime = timestamp;
        e.AreaID = _random.RandomPercent(0, 5);
        e.ObjectID = _random.RandomID();
        e.ClassType = ObjectClassType.Human;
        // ClassConfidence is fixed at -1 here instead of being drawn, as the counter and coverall
        // generators do.
        e.ClassConfidence = -1;
        e.Region = _random.RandomRect();

        return e;
    }
}
