/*
 * Emits human events in a fixed repeating cycle of ten calls. Create advances a call counter, and
 * Ctor maps the counter's position in the cycle to a factory. That factory builds the event with
 * fresh GUIDs, a random confidence and region, and the given timestamp.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
public class RandomHumanEventGenerator : IRandomEventGenerator
{
    public TimeSpan TimeForEvent { get; set; }

    private readonly RandomThings _random;
    private readonly HumanDetectorSettings _settings;
    /// <summary>
    /// Counts calls to Create; only its remainder modulo _maxState chooses the event.
    /// </summary>
    private int _state;
    private int _maxState;

    /// <summary>
    /// Positions 0 to 9: the disappearance at 9 closes the cycle.
    /// </summary>
    public RandomHumanEventGenerator(HumanDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        _maxState = 10;
    }

    /// <summary>
    /// The counter is read before it is incremented, so the first call uses position 0. For
    /// example, the thirteenth call has _state 12, which is position 2, and yields a
    /// HumanDetectedEvent.
    /// </summary>
    public AnalyticsEvent Create(DateTime timestamp) =>
        Ctor(_state++ % _maxState, _maxState).Invoke(timestamp);

    Func<DateTime, ObjectRelatedEvent> Ctor(int state, int maxState)
    {
        // Positions 0 to 4 and 6 to 8 fall through to the detection branch, so each cycle holds
        // eight detections between one appearance and one disappearance.
        if (state == 5)
            return (DateTime time) => new HumanAppearedEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                ClassType = ObjectClassType.Human,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect()
            };

        else if (state == 9)
            return (DateTime time) => new HumanDisappearedEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                ClassType = ObjectClassType.Human,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect()
            };

        else
            return (DateTime time) => new HumanDetectedEvent
            {
                EventTime = time,
                ID = Guid.NewGuid(),
                ObjectID = Guid.NewGuid(),
                ClassType = ObjectClassType.Human,
                ClassConfidence = _random.RandomFloat(0, 1),
                Region = _random.RandomRect()
            };
    }
}
