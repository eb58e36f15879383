using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Glues each batch of an external source's results, all of one frame, into a frame result
    /// with its pictures, as the video pipes glue their processors' results.
    /// </summary>
    internal sealed class ExternalEventsPipe : ProcessorPipeBase, IExternalEventsPipe
    {
        public ExternalEventsPipe(int channelID, Channel channel, IPipelineComponentFactory componentFactory)
            : base(channelID, channel, componentFactory)
        {
        }

        public IPropagatorBlock<IReadOnlyList<AnalyticsProcessorResult>, ImagedFrameResult> CreateDataflow(
            IPropagatorBlock<IReadOnlyList<AnalyticsProcessorResult>, IReadOnlyList<AnalyticsProcessorResult>> target)
        {
            var glue = new TransformBlock<IReadOnlyList<AnalyticsProcessorResult>, ImagedFrameResult>(Glue,
                new ExecutionDataflowBlockOptions { BoundedCapacity = 1, SingleProducerConstrained = true });
            TrackDispose(target.LinkTo(glue, new DataflowLinkOptions { PropagateCompletion = true }));
            return DataflowBlock.Encapsulate(target, glue);
        }

        private ImagedFrameResult Glue(IReadOnlyList<AnalyticsProcessorResult> results)
        {
            var result = new ImagedFrameResult(results[0].VideoFrame.SourceFrame, results.Any(r => r.WasProcessed),
                results.SelectMany(r => r.Objects).ToArray(), results.SelectMany(r => r.Events).ToArray())
            {
                AnalyzeFrames = results.Select(r => r.VideoFrame).ToArray(),
                ChannelID = AnalyticsChannelID,
            };
            FillPictures(result);
            return result;
        }

        public override IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(
            IReadOnlyList<IPropagatorBlock<VideoFrame, AnalyticsProcessorResult>> targets) => throw new NotSupportedException();

        public override IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(
            IPropagatorBlock<VideoFrame, IReadOnlyList<AnalyticsProcessorResult>> target) => throw new NotSupportedException();
    }
}
