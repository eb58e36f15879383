/*
 * Emits random wagon-number events without any detector settings. Create picks one of two kinds,
 * and a helper builds the event with an 8-character number, a confidence, a region from
 * RandomAspectRect(3) and a direction. Recognized events get WagonType Wagon and unrecognized ones
 * get Loco; otherwise the two helpers fill the same fields.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomWagonEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random = new ();

    public TimeSpan TimeForEvent { get; set; }

    private enum EventType : byte
    {
        Recognized,
        NotRecognized
    }

    /// <summary>
    /// Only In and Out are offered, so unlike license plate events, a wagon event never gets
    /// MovingDirection.None.
    /// </summary>
    private MovingDirection[] PossibleDirections { get;  } = [MovingDirection.In, MovingDirection.Out];
    /// <summary>
    /// Each kind appears once in the array, with no weighted list as the license plate generator
    /// uses.
    /// </summary>
    private EventType[] PossibleEventTypes { get;  } = [EventType.Recognized, EventType.NotRecognized];

    private WagonNumberRecognizedEvent CreateRecognizedEvent(DateTime timestamp)
    {
        return new WagonNumberRecognizedEvent
        {
            EventTime = timestamp,
            NumberID = _random.RandomID(),
            Number = _random.RandomNumberString(8),
            Confidence = _random.RandomPercent(0, 101),
            Region = _random.RandomAspectRect(3),
            Direction = _random.RandomElement(PossibleDirections),
            WagonType = WagonNumberType.Wagon
        };
    }

    private WagonNumberNotRecognizedEvent CreateNotRecognizedEvent(DateTime timestamp)
    {
        return new WagonNumberNotRecognizedEvent
        {
            EventTime = timestamp,
            NumberID = _random.RandomID(),
            Number = _random.RandomNumberString(8),
            Confidence = _random.RandomPercent(0, 101),
            Region = _random.RandomAspectRect(3),
            Direction = _random.RandomElement(PossibleDirections),
            WagonType = WagonNumberType.Loco
        };
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var eventType =  _random.RandomElement(PossibleEventTypes);

       // The default arm throws only for an EventType value outside the two declared members.
       AnalyticsEvent e = eventType switch
        {
            EventType.Recognized => CreateRecognizedEvent(timestamp),
            EventType.NotRecognized => CreateNotRecognizedEvent(timestamp),
            _ => throw new ArgumentOutOfRangeException()
        };
        return e;
    }
}
