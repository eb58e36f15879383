/*
 * Declares a generator that derives a read-only list of AnalyticsObject values from a given
 * AnalyticsEvent.
 */
using TelreRex.Analytics.Core;
using System.Collections.Generic;

namespace TelreRex.Analytics.Sources.RandomDemo
{
    internal interface IRandomObjectsGenerator
    {
        IReadOnlyList<AnalyticsObject> CreateObjects(AnalyticsEvent analyticsEvent);
    }
}
