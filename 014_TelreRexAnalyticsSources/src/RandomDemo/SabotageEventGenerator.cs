/*
 * Produces demo sabotage events: each Create returns a new SabotageDetectedEvent carrying only a
 * fresh GUID and the given timestamp, so its other properties keep their defaults. The constructor
 * rejects null settings.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

public class SabotageEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly RcSabotageDetectorSettings _settings;

    public SabotageEventGenerator(RcSabotageDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        return new SabotageDetectedEvent
        {
            ID = Guid.NewGuid(),
            EventTime = timestamp,
        };
    }
}
