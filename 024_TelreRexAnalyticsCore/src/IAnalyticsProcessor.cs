/*
 * Contract for a disposable frame analyzer: Initialize turns settings into processor requirements,
 * and Process returns one result per frame.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public interface IAnalyticsProcessor : IDisposable
    {
        ProcessorRequirements Initialize(AnalyticsSettings analyticsSettings);
        AnalyticsProcessorResult Process(AnalyzeFrame frame);
    }
}
