/*
 * Builds a dataflow block that takes batches of analytics results and emits imaged frame results,
 * wired to a given batch target.
 */
using System.Threading.Tasks.Dataflow;

namespace TelreRex.Analytics.Core;

internal interface IExternalEventsPipe : IDisposable
{
    IPropagatorBlock<IReadOnlyList<AnalyticsProcessorResult>, ImagedFrameResult> CreateDataflow(IPropagatorBlock<IReadOnlyList<AnalyticsProcessorResult>, IReadOnlyList<AnalyticsProcessorResult>> target);
}
