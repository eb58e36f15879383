/*
 * Builds demo QR verification events at random. Create calls Ctor and invokes its closure with the
 * timestamp. Each event gets new event and object GUIDs, a random region, a random recognized flag
 * and a text drawn from a fixed list of five strings.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

public class RandomQrVerificationEventGenerator : IRandomEventGenerator
{
    public TimeSpan TimeForEvent { get; set; }
    
    private readonly RandomThings _random = new RandomThings();

    private readonly IReadOnlyList<string> _codes = new[]
    {
        "https://www.gosuslugi.ru/vaccine/cert/verify/00000000-0000-4000-8000-000000000001",
        "https://www.gosuslugi.ru/vaccine/cert/verify/00000000-0000-4000-8000-000000000002",
        "https://www.gosuslugi.ru/covid-cert/verify/0000000000000003?lang=ru&ck=00000000000000000000000000000003",
        "https://www.gosuslugi.ru/covid-cert/status/00000000-0000-4000-8000-000000000004?lang=ru",
        "Hello, Gosuslugi!"
    };

    /// <summary>
    /// The settings argument is accepted but neither checked nor stored.
    /// </summary>
    public RandomQrVerificationEventGenerator(CodeDetectorSettings settings)
    {
    }

    private Func<DateTime, ObjectRelatedEvent> Ctor()
    {
        Func<DateTime, ObjectRelatedEvent> ctorFunc = (DateTime time) =>
        {
            return new QrVerificationEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                Region = _random.RandomRect(0.3f, 0.3f, 0.05f, 0.05f, 0.3f, 0.1f),
                Recognized = _random.RandomPercent(0, 101) > 20,
                Text = _random.RandomItem(_codes),
                
            };
        };
        return ctorFunc;
    }

    public AnalyticsEvent Create(DateTime timestamp) => Ctor().Invoke(timestamp);

}
