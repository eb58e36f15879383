/*
 * Builds demo code-recognition events at random. Create calls Ctor, which draws one entry from a
 * two-item code list and returns a closure. Invoking that closure with the timestamp yields a
 * CodeRecognizedEvent with new event and object GUIDs and a random region.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

public class RandomQrCodeEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly CodeDetectorSettings _settings;
    private IReadOnlyList<string> _codes;

    public RandomQrCodeEventGenerator(CodeDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        
        _codes = new[]
        {
            "XYZ",
            "ABC"
        };
    }

    public TimeSpan TimeForEvent { get; set; }

    private Func<DateTime, ObjectRelatedEvent> Ctor()
    {
        // The code is drawn once per Ctor call and captured by the closure; since Create calls
        // Ctor each time, every event gets its own draw.
        var code = _random.RandomItem(_codes);
        Func<DateTime, ObjectRelatedEvent> ctorFunc = (time) =>
        {
            return new CodeRecognizedEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                Region = _random.RandomRect(0.3f, 0.3f, 0.05f, 0.05f, 0.3f, 0.1f),
                Text = code,
            };
        };
        return ctorFunc;
    }
    public AnalyticsEvent Create(DateTime timestamp) => Ctor().Invoke(timestamp);
}
