/*
 * Generates human-in-danger events, each with the caller's timestamp, a random object id and a
 * random region; there is no choice of event kind.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomZoneControlEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly ZoneControlDetectorSettings _settings;

    /// <summary>
    /// Null settings are rejected with ArgumentNullException at construction.
    /// </summary>
    public RandomZoneControlEventGenerator(ZoneControlDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        HumanInDangerEvent e = new()
        {
            EventTime = timestamp,
            ObjectID = _random.RandomID(),
            Region = _random.RandomRect()
        };

        return e;
    }
}
