/*
 * Produces no-face-mask events, each with the caller's timestamp, a new random object id and a
 * random region; no class type or confidence is set.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomPersonalControlEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly PersonalControlDetectorSettings _settings;

    /// <summary>
    /// Throws ArgumentNullException when settings is null, before any event can be created.
    /// </summary>
    public RandomPersonalControlEventGenerator(PersonalControlDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }
    
    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        NoFaceMaskEvent e = new()
        {
            EventTime = timestamp,
            ObjectID = _random.RandomID(),
            Region = _random.RandomRect()
        };

        return e;
    }
}
