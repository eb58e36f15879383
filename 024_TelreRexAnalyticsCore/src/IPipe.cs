/*
 * Builds a propagator from TInput to TOutput over either several per-frame analytics blocks or one
 * block that returns lists of results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks.Dataflow;

namespace TelreRex.Analytics.Core
{
    interface IPipe<in TInput, out TOutput> : IDisposable
    {
        IPropagatorBlock<TInput, TOutput> CreateDataflow(IReadOnlyList<IPropagatorBlock<VideoFrame, AnalyticsProcessorResult>> targets);

        IPropagatorBlock<TInput, TOutput> CreateDataflow(IPropagatorBlock<VideoFrame, IReadOnlyList<AnalyticsProcessorResult>> target);
    }
}
