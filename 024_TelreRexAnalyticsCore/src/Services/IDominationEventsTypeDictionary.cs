/*
 * Maps an integer analytics event type to a .NET Type in try-get style.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IDominationEventsTypeDictionary
{
    Boolean TryGetValue(int analyticsEventType, out Type eventType);
}
