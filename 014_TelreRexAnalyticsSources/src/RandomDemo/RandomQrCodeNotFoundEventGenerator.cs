/*
 * Builds demo code-not-found events at random: Create runs Ctor and immediately invokes the
 * returned closure, which stamps the timestamp, new event and object GUIDs and a random region
 * onto a CodeNotFoundEvent.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

public class RandomQrCodeNotFoundEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly QRDetectorSettings _settings;

    public RandomQrCodeNotFoundEventGenerator(QRDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    private Func<DateTime, ObjectRelatedEvent> Ctor()
    {
        Func<DateTime, ObjectRelatedEvent> ctorFunc = (time) =>
        {
            // Unlike the recognized-code event, no Text is set here, so it keeps its default.
            return new CodeNotFoundEvent()
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                Region = _random.RandomRect(0.3f, 0.3f, 0.05f, 0.05f, 0.3f, 0.1f),
            };
        };
        return ctorFunc;
    }

    public AnalyticsEvent Create(DateTime timestamp) => Ctor().Invoke(timestamp);
}
