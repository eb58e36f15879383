/*
 * Presents one object that implements every pipeline factory interface by forwarding each call
 * unchanged to a dedicated auto-wiring factory, all five built from the same resolve delegate. The
 * result source factory sits in a Lazy, so it is built on the first call to
 * IsAnalyticsResultSource or CreateAnalyticsResultSource. If that construction throws, the Lazy
 * caches the exception and rethrows it on every later call to either method, while the other four
 * factories keep working.
 */
using System;

namespace TelreRex.Analytics.Core
{
	public class AutoWiringAnalyticsFactory : IPipelineComponentFactory, IVideoSourceFactory, IAnalyticsProcessorFactory,
		IImageConverterFactory, IVisualizerFactory
	{
		private readonly IAnalyticsProcessorFactory _processorFactory;
		private readonly IVideoSourceFactory _videoSourceFactory;
		private readonly IImageConverterFactory _imageConverterFactory;
		private readonly IVisualizerFactory _visualizerFactory;
		private readonly Lazy<IAnalyticsResultSourceFactory> _resultSourceFactory;

		public AutoWiringAnalyticsFactory(Func<Type, object> resolve)
		{
			_processorFactory = new AutoWiringAnalyticsProcessorFactory(resolve);
			_videoSourceFactory = new AutoWiringVideoSourceFactory(resolve);
			_imageConverterFactory = new AutoWiringImageConverterFactory(resolve);
			_visualizerFactory = new AutoWiringVisualizerFactory(resolve);
			// Made on first use: it needs the external event sources' assembly, which a server may lack.
			_resultSourceFactory = new Lazy<IAnalyticsResultSourceFactory>(() => new AutoWiringAnalyticsResultSourceFactory(resolve));
		}

		public IAnalyticsProcessor CreateAnalyticsProcessor(string processorID)
		{
			return _processorFactory.CreateAnalyticsProcessor(processorID);
		}

		public IVideoSource CreateVideoSource(Uri uri)
		{
			return _videoSourceFactory.CreateVideoSource(uri);
		}

		public IVideoSource CreateVideoSource(Configuration.SourceSection source)
		{
			return _videoSourceFactory.CreateVideoSource(source);
		}

		public IImageConverter CreateImageConverter()
		{
			return _imageConverterFactory.CreateImageConverter();
		}

		public IVisualizer CreateVisualizer()
		{
			return _visualizerFactory.CreateVisualizer();
		}

		public bool IsAnalyticsResultSource(Configuration.Channel channel)
		{
			// Reading Value builds the inner factory on the first call and reuses that instance
			// afterwards.
			return _resultSourceFactory.Value.IsAnalyticsResultSource(channel);
		}

		public IAnalyticsResultSource CreateAnalyticsResultSource(Configuration.SourceSection sourceConfiguration)
		{
			return _resultSourceFactory.Value.CreateAnalyticsResultSource(sourceConfiguration);
		}
	}
}
