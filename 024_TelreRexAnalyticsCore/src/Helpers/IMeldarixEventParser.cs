/*
 * Turns one element of type T into an AggregatedEventDTO for the analytics event factory.
 */
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core.Helpers;

public interface IMeldarixEventParser<T>
{
    AggregatedEventDTO Parse(T element);
}
