/*
 * Makes face-hidden events that carry only the caller's timestamp and a random region; no object
 * id or class data is set.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomFaceHidingEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly HiddenFaceDetectorSettings _settings;

    public RandomFaceHidingEventGenerator(HiddenFaceDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    /// <summary>
    /// Each call returns a new event and takes the timestamp as given, so the caller controls the
    /// spacing between events.
    /// </summary>
    public AnalyticsEvent Create(DateTime timestamp)
    {
        FaceHiddenEvent e = new();

        e.EventTime = timestamp;
        e.Region = _random.RandomRect();
        
        return e;
    }
}
