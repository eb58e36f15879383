/*
 * Declares a generator that builds a read-only list of AnalyticsEvent values for one timestamp,
 * and exposes a settable TimeSpan.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Sources.RandomDemo
{
    internal interface IRandomMultipleEventGenerator
    {
        TimeSpan TimeForEvent { get; set; }
        IReadOnlyList<AnalyticsEvent> Create(DateTime timestamp);
    }
}
