using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// One channel's pipeline: frames queried from the channel's video source (picked by the scheme
    /// of its URI) go to one processor per engine of its detectors (picked by engine name), and the
    /// processors' results, glued into frame results, come out of the block that Configure returns.
    /// A channel without detectors passes its frames through unprocessed. Frames are dropped while
    /// the licence is violated and from the licence's expiry on.
    /// </summary>
    public class AnalyticsPipeline : IAnalyticsPipeline
    {
        private static readonly TimeSpan IdleDelay = TimeSpan.FromMilliseconds(10);

        private readonly IVideoSourceService _videoSourceService;
        private readonly ILoggerFactory _loggerFactory;
        private readonly IPipelineComponentFactory _componentFactory;
        private readonly ILogger _logger;
        private readonly CancellationTokenSource _lifetime = new();
        private readonly CompositeDisposable _disposables = new();
        private IPropagatorBlock<VideoFrame, FrameResult> _dataflow;
        private Task _run = Task.CompletedTask;

        public AnalyticsPipeline(IVideoSourceService videoSourceService, ILoggerFactory loggerFactory,
            IPipelineComponentFactory componentFactory)
        {
            _videoSourceService = videoSourceService ?? throw new ArgumentNullException(nameof(videoSourceService));
            _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            _componentFactory = componentFactory ?? throw new ArgumentNullException(nameof(componentFactory));
            _logger = loggerFactory.CreateLogger<AnalyticsPipeline>();
        }

        [Diagnostic]
        public IVideoSource MediaSource { get; private set; }

        [Diagnostic]
        public int AnalyticsChannelID { get; set; }

        [Diagnostic]
        public string AnalyticsChannelName { get; private set; }

        [Diagnostic]
        public string LastError { get; private set; } = string.Empty;

        [Diagnostic(DisplayName = "Processors")]
        public IReadOnlyList<ProcessorStage> Processors { get; private set; } = Array.Empty<ProcessorStage>();

        public DateTime? ExpiresAt { get; set; }

        public bool IsLicenseViolated { get; set; }

        public ISourceBlock<FrameResult> Configure(Channel channel)
        {
            AnalyticsChannelName = channel.Name;

            MediaSource = _componentFactory.CreateVideoSource(channel.Source);
            _disposables.Add(MediaSource);
            MediaSource.Logger = _loggerFactory.CreateLogger(MediaSource.GetType());
            MediaSource.Configure(channel.GetSourcePreferences());
            if (channel.Automation != null)
                MediaSource.ConfigureAutomation(channel.Automation);
            _videoSourceService.Register(AnalyticsChannelID, MediaSource);

            Processors = channel.GetEngines()
                .Select(engine => new ProcessorStage(_componentFactory.CreateAnalyticsProcessor(engine), channel.Analytics, OnProcessorError))
                .ToArray();
            foreach (var stage in Processors)
                _disposables.Add(stage);

            IReadOnlyList<IPropagatorBlock<VideoFrame, AnalyticsProcessorResult>> targets = Processors.Count > 0
                ? Processors.Select(stage => stage.Block).ToArray()
                : new[] { ProcessorStage.PassThrough() };

            var pipe = new ProcessorPipeFactory(AnalyticsChannelID, _componentFactory).CreatePipe(channel, targets.Count);
            _disposables.Add(pipe);
            _dataflow = pipe.CreateDataflow(targets);
            return _dataflow;
        }

        public Task RunAsync()
        {
            return _run = Task.Run(async () =>
            {
                var token = _lifetime.Token;
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        var frame = MediaSource.QueryFrame();
                        if (frame == null)
                        {
                            await Task.Delay(IdleDelay, token);
                            continue;
                        }

                        if (IsLicenseViolated || frame.Timestamp >= ExpiresAt)
                            continue;

                        await _dataflow.SendAsync(frame, token);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    LastError = e.Message;
                    _logger.LogError(e, "Channel {Channel} pipeline failed.", AnalyticsChannelID);
                }
                finally
                {
                    _dataflow.Complete();
                }
            });
        }

        private void OnProcessorError(Exception e)
        {
            LastError = e.Message;
            _logger.LogError(e, "Channel {Channel} processor failed.", AnalyticsChannelID);
        }

        public void Shutdown()
        {
            _lifetime.Cancel();
        }

        public void Dispose()
        {
            _lifetime.Cancel();
            // The source is freed only once the frame loop, which may be inside QueryFrame, has ended.
            _run.Wait();
            _videoSourceService.Remove(AnalyticsChannelID);
            _disposables.Dispose();
            _lifetime.Dispose();
        }

        /// <summary>
        /// One processor of a channel, fed one frame at a time, and how fast it works.
        /// </summary>
        public sealed class ProcessorStage : IDisposable
        {
            private readonly IAnalyticsProcessor _processor;
            private readonly Action<Exception> _onError;

            public ProcessorStage(IAnalyticsProcessor processor, AnalyticsSettings settings, Action<Exception> onError)
            {
                _processor = processor;
                _onError = onError;
                _processor.Initialize(settings);
                Block = new TransformBlock<VideoFrame, AnalyticsProcessorResult>(Process,
                    new ExecutionDataflowBlockOptions { BoundedCapacity = 1, SingleProducerConstrained = true });
            }

            internal IPropagatorBlock<VideoFrame, AnalyticsProcessorResult> Block { get; }

            [Diagnostic]
            public ulong TotalFrameCount { get; private set; }

            [Diagnostic]
            public ProcessorMeasurement Measurement { get; } = new();

            private AnalyticsProcessorResult Process(VideoFrame frame)
            {
                TotalFrameCount++;
                var analyzeFrame = new AnalyzeFrame(frame, true);
                try
                {
                    using (Measurement.Measure())
                        return _processor.Process(analyzeFrame);
                }
                catch (Exception e)
                {
                    _onError(e);
                    return AnalyticsProcessorResult.Empty(analyzeFrame);
                }
            }

            /// <summary>
            /// The stage of a channel without processors: every frame comes out unprocessed.
            /// </summary>
            internal static IPropagatorBlock<VideoFrame, AnalyticsProcessorResult> PassThrough() =>
                new TransformBlock<VideoFrame, AnalyticsProcessorResult>(
                    frame => AnalyticsProcessorResult.Empty(new AnalyzeFrame(frame, false)),
                    new ExecutionDataflowBlockOptions { BoundedCapacity = 1, SingleProducerConstrained = true });

            public void Dispose()
            {
                Block.Complete();
                _processor.Dispose();
            }
        }
    }
}
