/*
 * Emits weapon events on a repeating ten-call pattern: one WeaponAppearedEvent opens each cycle
 * and nine WeaponDetectedEvent calls follow. Create turns its call counter into a cycle position.
 * Ctor maps that position to a factory that fills the timestamp, new GUIDs, a random confidence
 * and a random region.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
public class RandomWeaponEventGenerator : IRandomEventGenerator
{
    public TimeSpan TimeForEvent { get; set; }

    private readonly RandomThings _random;
    private readonly WeaponDetectorSettings _settings;
    private int _state;
    private int _maxState;

    public RandomWeaponEventGenerator(WeaponDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));

        _state = 0;
        _maxState = 10;
    }

    /// <summary>
    /// The counter is read before it increments. Call 11 has _state 10, which is position 0, so it
    /// starts the second cycle with an appearance.
    /// </summary>
    public AnalyticsEvent Create(DateTime timestamp) =>
        Ctor(_state++ % _maxState, _maxState).Invoke(timestamp);

    Func<DateTime, ObjectRelatedEvent> Ctor(int state, int maxState)
    {
        // Only position 0 takes this branch, so exactly one call out of each ten consecutive calls
        // reports an appearance.
        if (state == 0)
            return (DateTime time) => new WeaponAppearedEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                ClassType = ObjectClassType.Weapon,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect(),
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
