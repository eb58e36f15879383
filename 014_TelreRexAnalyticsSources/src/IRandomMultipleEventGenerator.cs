/*
 * Like the single-event generator, but returns a read-only list of events per timestamp.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

internal interface IRandomMultipleEventGenerator
{
    TimeSpan TimeForEvent { get; set; }
    IReadOnlyList<AnalyticsEvent> Create(DateTime timestamp);
}
