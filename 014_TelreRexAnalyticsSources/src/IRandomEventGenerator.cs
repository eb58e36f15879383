/*
 * Contract for generators that build one analytics event per timestamp, with a settable event
 * time.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

internal interface IRandomEventGenerator
{
    TimeSpan TimeForEvent { get; set; }
    AnalyticsEvent Create(DateTime timestamp);
}
