/*
 * Declares a generator that builds one AnalyticsEvent for a given timestamp, plus a settable
 * TimeSpan.
 */
using TelreRex.Analytics.Core;
using System;

namespace TelreRex.Analytics.Sources.RandomDemo
{
    internal interface IRandomEventGenerator
    {
        TimeSpan TimeForEvent { get; set; }
        AnalyticsEvent Create(DateTime timestamp);
    }
}
