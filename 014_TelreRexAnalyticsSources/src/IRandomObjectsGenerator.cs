/*
 * Contract that produces a read-only list of analytics objects for a given analytics event.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

internal interface IRandomObjectsGenerator
{
    IReadOnlyList<AnalyticsObject> CreateObjects(AnalyticsEvent analyticsEvent);
}
