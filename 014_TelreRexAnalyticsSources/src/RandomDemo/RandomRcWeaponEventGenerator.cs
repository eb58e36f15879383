/*
 * Emits weapon events in a ten-call cycle: the first call of each cycle yields a
 * WeaponAppearedEvent and the other nine yield WeaponDetectedEvent. Create passes the call
 * counter's position to Ctor. Ctor returns a factory that stamps the time and fills fresh GUIDs, a
 * random confidence and a random region.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
public class RandomRcWeaponEventGenerator : IRandomEventGenerator
{
    public TimeSpan TimeForEvent { get; set; }

    private readonly RandomThings _random;
    private readonly RcWeaponDetectorSettings _settings;
    private int _state;
    private int _maxState;

    public RandomRcWeaponEventGenerator(RcWeaponDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));

        _state = 0;
        _maxState = 10;
    }

    /// <summary>
    /// The post-increment makes the first call use position 0. Call 21 has _state 20, which is
    /// position 0, and starts a new cycle with an appearance.
    /// </summary>
    public AnalyticsEvent Create(DateTime timestamp) =>
        Ctor(_state++ % _maxState, _maxState)(timestamp);

    Func<DateTime, ObjectRelatedEvent> Ctor(int state, int maxState)
    {
        if (state == 0)
            return (DateTime time) => new WeaponAppearedEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                ClassType = ObjectClassType.Weapon,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect()
            };
        else
            return (DateTime time) => new WeaponDetectedEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                ClassType = ObjectClassType.Weapon,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect()
            };
    }
}
