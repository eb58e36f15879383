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
        /// The factory of an external events pipeline; its pipe reads the configuration and image
        /// store that it is given through its component factory alone.
        /// </summary>
        public ProcessorPipeFactory(int analyticsChannelID, Configuration.IConfigurationProvider configurationProvider,
            IPipelineComponentFactory componentFactory, IImagesService imagesService)
            : this(analyticsChannelID, componentFactory)
        {
        }

        /// <summary>
        /// The pipe that turns an external source's batches of results into frame results.
        /// </summary>
        public IExternalEventsPipe CreateExternalEventsPipe(Channel channel)
        {
            return new ExternalEventsPipe(AnalyticsChannelID, channel, ComponentFactory);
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
