using System;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
    internal class ProcessorPipeFactory
    {
        public int AnalyticsChannelID { get; }
        private IPipelineComponentFactory ComponentFactory { get; }

        public ProcessorPipeFactory(int analyticsChannelID, IPipelineComponentFactory componentFactory)
        {
            AnalyticsChannelID = analyticsChannelID;
            ComponentFactory = componentFactory ?? throw new ArgumentNullException(nameof(componentFactory));
        }

        /// <summary>
        /// Always builds a single-processor pipe.
        /// </summary>
        public IPipe<VideoFrame, FrameResult> CreatePipe(Channel channel)
        {
            return new SingleProcessorPipe(AnalyticsChannelID, channel, ComponentFactory);
        }

        public IPipe<VideoFrame, FrameResult> CreatePipe(Channel channel, int processorCount)
        {
            // Any count other than one, zero or negative included, yields the multi-processor
            // pipe.
            if (processorCount == 1)
            {
                return new SingleProcessorPipe(AnalyticsChannelID, channel, ComponentFactory);
            }

            return new MultipleProcessorsPipe(AnalyticsChannelID, channel, ComponentFactory);
        }
    }
}
