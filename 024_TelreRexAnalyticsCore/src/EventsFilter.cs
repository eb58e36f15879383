/*
 * Lazily passes on plate-recognition events, dropping a number seen again before the threshold has
 * passed since its stored time. The dictionary field keeps seen numbers across calls, so one
 * instance filters a continuing stream.
 */
namespace TelreRex.Analytics.Core;

public class EventsFilter
{
    public IEnumerable<LicensePlateRecognizedEvent> OnlyUniqueNumberRecognizedEvents(IReadOnlyList<LicensePlateRecognizedEvent> licensePlateRecognizedEvents, TimeSpan treshold)
    {
        foreach (var licensePlateRecognizedEvent in licensePlateRecognizedEvents)
        {
            if (_dictionary.TryGetValue(licensePlateRecognizedEvent.Number, out var time))
            {
                // Threshold 5 s, stored 10:00:00: an event at 10:00:04 is dropped; one at 10:00:05
                // passes and becomes the stored time.
                if (licensePlateRecognizedEvent.EventTime - time.firstTime >= treshold)
                {
                    _dictionary[licensePlateRecognizedEvent.Number] = (licensePlateRecognizedEvent.EventTime, time.lastReaded);
                    yield return licensePlateRecognizedEvent;
                }
            }
            else
            {
                _dictionary.Add(licensePlateRecognizedEvent.Number, (licensePlateRecognizedEvent.EventTime, licensePlateRecognizedEvent.EventTime));
                yield return licensePlateRecognizedEvent;
                
                // Runs only once the consumer resumes; ToArray collects keys first since removing
                // while enumerating would throw.
                var l = _dictionary.Last();
                var onDelete = _dictionary.Where(r => l.Value.lastReaded - r.Value.lastReaded >= treshold)
                                .ToArray();
                
                foreach (var el in onDelete)
                {
                    _dictionary.Remove(el.Key);
                }
            }
        }
    }

    private readonly Dictionary<string, (DateTime firstTime, DateTime lastReaded)> _dictionary = new Dictionary<string, (DateTime, DateTime)>();
}
