/*
 * Produces made-up wagon-number events. Create picks one of two kinds from a list that holds each
 * kind once. Both kinds carry a random eight-digit number, confidence, a random rectangle with
 * aspect 3 and a left or right direction. Only the event type and WagonType differ, Target for
 * recognised and NotTarget for not recognised.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

class RandomWagonEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random = new RandomThings();

    /// <summary>
    /// It has no initializer, so it stays TimeSpan.Zero until the caller sets it.
    /// </summary>
    public TimeSpan TimeForEvent { get; set; }

    private MovingDirection[] PossibleDirections { get; } =
    {
        MovingDirection.Left,
        MovingDirection.Right
    };

    private enum EventType : byte
    {
        Recognized,
        NotRecognized
    }

    private EventType[] PossibleEventTypes { get; } =
    {
        EventType.Recognized,
        EventType.NotRecognized
    };

    private WagonNumberRecognizedEvent CreateRecognizedEvent(DateTime timestamp)
    {
        return new WagonNumberRecognizedEvent
        {
            EventTime = timestamp,
            ObjectID = _random.RandomID(),
            Number = _random.RandomNumberString(8),
            Confidence = _random.RandomPercent(),
            Region = _random.RandomAspectRect(aspect: 3),
            Direction = _random.RandomElement(PossibleDirections),
            WagonType = WagonNumberType.Target
        };
    }

    private WagonNumberNotRecognizedEvent CreateNotRecognizedEvent(DateTime timestamp)
    {
        return new WagonNumberNotRecognizedEvent()
        {
            EventTime = timestamp,
            ObjectID = _random.RandomID(),
            Number = _random.RandomNumberString(8),
            Confidence = _random.RandomPercent(),
            Region = _random.RandomAspectRect(aspect: 3),
            Direction = _random.RandomElement(PossibleDirections),
            WagonType = WagonNumberType.NotTarget
        };
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        EventType eventType = _random.RandomElement(PossibleEventTypes);
        switch (eventType)
        {
            case EventType.Recognized:
                return CreateRecognizedEvent(timestamp);
            case EventType.NotRecognized:
                return CreateNotRecognizedEvent(timestamp);
            default:
                // Only reachable if PossibleEventTypes gained a value that the switch does not
                // handle.
                throw new ArgumentOutOfRangeException();
        }
    }
}
