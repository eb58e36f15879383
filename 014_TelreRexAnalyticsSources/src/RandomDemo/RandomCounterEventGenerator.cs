/*
 * Builds one random counter event per call. A coin flip picks an in or out event, and Create then
 * fills in the time, object id, region and confidence, always tagging the object as Human.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomCounterEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly CounterDetectorSettings _settings;

    public RandomCounterEventGenerator(CounterDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }
    
    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        // Both branches share the CounterEvent base, so the fields below are assigned once for
        // either kind.
        CounterEvent e = _random.RandomBoolean()
            ? new CounterInEvent()
            : new CounterOutEvent();

        e.EventTime = timestamp;
        e.ObjectID = _random.RandomID();
        e.Region = _random.RandomRect();
        e.ClassType = ObjectClassType.Human;
        e.ClassConfidence = _random.RandomFloat(0, 1);

        return e;
    }
}
