/*
 * Generates vehicle speed events that lie outside the configured speed bounds. The constructor
 * builds a low speed factory and a high speed factory. Each Create call has RandomThings pick one
 * of them and runs it with the timestamp.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
internal class RandomSpeedEventGenerator : IRandomEventGenerator
{
    private readonly SpeedDetectorSettings _settings;
    private IReadOnlyList<Func<DateTime, SpeedEvent>>
        _eventCtor = null!;

    public TimeSpan TimeForEvent { get; set; }
    private readonly RandomThings _random = new RandomThings();

    public RandomSpeedEventGenerator(SpeedDetectorSettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));

        // Create reads _eventCtor, so the factories must exist before the first call; the
        // constructor guarantees this.
        InitializeCtors();
    }

    void InitializeCtors()
    {
        _eventCtor = new List<Func<DateTime, SpeedEvent>>
        {
            time => new LowSpeedEvent
            {
                EventTime = time,
                ID = _random.RandomID(),
                ObjectID = _random.RandomID(),
                ClassType = ObjectClassType.Vehicle,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect(),
                Speed = _random.RandomFloat(0, _settings.MinSpeed)
            },
            time => new HighSpeedEvent
            {
                EventTime = time,
                ID = _random.RandomID(),
                ObjectID = _random.RandomID(),
                ClassType = ObjectClassType.Vehicle,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect(),
                Speed = _random.RandomFloat(_settings.MaxSpeed,
                    _settings.MaxSpeed * 1.2f)
            }
        };
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var value = _random.RandomItem(_eventCtor);

        return value.Invoke(timestamp);
    }
}
