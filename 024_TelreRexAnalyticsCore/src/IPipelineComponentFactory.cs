namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Everything a channel's pipeline creates by name: its video source, processors, image
    /// converter, visualizer and, for external events, the result source.
    /// </summary>
    public interface IPipelineComponentFactory : IVideoSourceFactory, IAnalyticsProcessorFactory, IImageConverterFactory,
        IVisualizerFactory, IAnalyticsResultSourceFactory
    {
    }
}
