/*
 * Runs analytics for a channel whose results come from an external result source. Configure must
 * be called before RunAsync: it records the channel ID, maps the channel marker, creates and
 * initializes the result source with a placeholder fallback, and builds the downstream dataflow
 * fed by a one-slot buffer. RunAsync then streams results from the source, drops those at or past
 * ExpiresAt, and pushes each remaining result as a one-item batch into the buffer. When the stream
 * ends, fails or is cancelled, the buffer is completed so the downstream blocks can finish.
 */
using System.Text.Json;
using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;

namespace TelreRex.Analytics.Core;

public sealed class ExternalEventsPipeline : AnalyticsPipelineBase
{
    /// <summary>
    /// The pause used both after a dropped result and between retries of a declined push.
    /// </summary>
    private static readonly TimeSpan DelayTime = TimeSpan.FromMilliseconds(1);
    private readonly IPipelineComponentFactory _componentFactory;
    private readonly IChannelMarkerService _channelMarkerService;
    private readonly IConfigurationProvider _configurationProvider;
    private readonly IImagesService _saveImageService;
    private readonly ILogger _logger;
    private IExternalEventsPipe? _externalEventsPipe;
    private IAnalyticsResultSource? _resultSource;
    private IPropagatorBlock<IReadOnlyList<AnalyticsProcessorResult>,
        IReadOnlyList<AnalyticsProcessorResult>>? _resultSourceBlock;
    protected override ILogger Logger => _logger;
    protected override string PipelineLabel => "External events pipeline";

    [Diagnostic(DisplayName = "ExternalChannelID")]
    public override int AnalyticsChannelID { get; set; }
    [Diagnostic(DisplayName = "ExternalChannelName")]
    public override string? ChannelName { get; set; } = null;
    public override DateTime? ExpiresAt { get; set; }
    [Diagnostic(DisplayName = "LastError")]
    public string? LastError => LastErrorValue;
    public ExternalEventsPipeline(ILoggerFactory loggerFactory,
        IPipelineComponentFactory componentFactory,
        IChannelMarkerService channelMarkerService,
        IConfigurationProvider configurationProvider,
        IImagesService saveImageService)
    {
        _componentFactory = componentFactory;
        _channelMarkerService = channelMarkerService;
        _configurationProvider = configurationProvider;
        _saveImageService = saveImageService;
        _logger = loggerFactory.CreateLogger(GetType());
    }

    public override ISourceBlock<ImagedFrameResult> Configure(ChannelWithMetadata channel)
    {
        // Set first, because the marker registration and source initialization below both read
        // AnalyticsChannelID.
        AnalyticsChannelID = channel.ChannelId;
        RegisterUniqueChannelMarker(channel.Channel);
        _resultSource = TryInitialize(channel.Source);
        // Added even when a placeholder was substituted, so the pipeline disposes whichever source
        // is in use.
        Disposables.Add(_resultSource);
        var result = CreateDataflow(channel.Channel);
        TrackCompletion(result);
        return result;
    }

    private void RegisterUniqueChannelMarker(Channel channel)
    {
        // Only channels with an external source type other than None get a marker replacement.
        if (channel.ExternalSourceSettings == null ||
            channel.ExternalSourceSettings.SourceType == EventSourceType.None)
        {
            return;
        }

        // The channel ID as text is mapped to a marker that UniqueMarkerFactory builds for this
        // channel.
        var channelMarker = AnalyticsChannelID.ToString();
        var telreRexMarker = UniqueMarkerFactory.CreateFor.NoTelreRexChannel(_configurationProvider,
            AnalyticsChannelID);
        _channelMarkerService.TryAddReplacement(channelMarker, telreRexMarker);
    }

    /// <summary>
    /// Creation and initialization failures both end in a FallbackAnalyticsResultSource, so
    /// Configure never fails because of the source and RunAsync always has something to enumerate.
    /// </summary>
    private IAnalyticsResultSource TryInitialize(SourceSection sourceSection)
    {
        var resultSource = CreateResultSource(sourceSection);
        try
        {
            resultSource.Initialize(new ChannelSourceInfo(AnalyticsChannelID, sourceSection));
            return resultSource;
        }
        catch (Exception e)
        {
            // The failed source is disposed before the placeholder replaces it, since only the
            // returned source is added to Disposables.
            resultSource.Dispose();
            _logger.LogError(e, "Initialize analytics result source '{Uri}' error.", sourceSection.Uri);
            _logger.LogInformation("Placeholder Analytics Result Source created.");
            var placeholder = new FallbackAnalyticsResultSource();
            placeholder.Initialize(new ChannelSourceInfo(AnalyticsChannelID, sourceSection));
            return placeholder;
        }
    }

    private IAnalyticsResultSource CreateResultSource(SourceSection sourceSection)
    {
        try
        {
            return _componentFactory.CreateAnalyticsResultSource(sourceSection);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Create Analytics Result Source '{Uri}' error.", sourceSection.Uri);
            _logger.LogInformation("Placeholder Analytics Result Source created.");
            return new FallbackAnalyticsResultSource();
        }
    }

    private ISourceBlock<ImagedFrameResult> CreateDataflow(Channel channel)
    {
        // With a capacity of one, SendAsync waits until the downstream has taken the previous
        // batch, so the external source is throttled to the pipe's speed.
        _resultSourceBlock = new BufferBlock<IReadOnlyList<AnalyticsProcessorResult>>(new DataflowBlockOptions
        {
            BoundedCapacity = 1
        });

        var pipeFactory = new ProcessorPipeFactory(
            AnalyticsChannelID,
            _configurationProvider,
            _componentFactory,
            _saveImageService);
        _externalEventsPipe = pipeFactory.CreateExternalEventsPipe(channel);
        Disposables.Add(_externalEventsPipe);
        return _externalEventsPipe.CreateDataflow(_resultSourceBlock);
    }

    public override Task RunAsync()
    {
        return Task.Run(async () =>
        {
            try
            {
                // The null-forgiving operators rely on Configure having run first.
                await foreach (var result in _resultSource!.ProcessAsync(Lifetime.Token))
                {
                    await ResultsPumpAsync(result, Lifetime.Token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (AggregateException agException)
                when (agException.InnerExceptions.Any(c => c is OperationCanceledException))
            {
            }
            catch (Exception ex)
            {
                // Cancellation, including an AggregateException that wraps one, is a normal stop.
                // Any other failure is kept as LastError and logged.
                SetLastError(ex);
                _logger.LogCritical(ex, "External events source failed!");
            }
            finally
            {
                // Completing the buffer in every case lets the downstream dataflow, whose
                // completion Configure tracks, drain and finish.
                _resultSourceBlock?.Complete();
            }
        });
    }

    private async Task ResultsPumpAsync(AnalyticsProcessorResult result, CancellationToken cancellationToken)
    {
        // A dropped result still causes a short pause, so a source that keeps producing expired
        // results does not spin the loop.
        if (!CanProcess(result))
        {
            await Task.Delay(DelayTime, cancellationToken);
            return;
        }

        IReadOnlyList<AnalyticsProcessorResult> batch = [result];
        // SendAsync yields false when the buffer declines the batch. The loop then retries every
        // millisecond until the batch is accepted or cancellation makes Task.Delay throw.
        while (!await TryPushResultAsync(batch))
            await Task.Delay(DelayTime, cancellationToken);
    }

    /// <summary>
    /// With no ExpiresAt, every result passes. Otherwise the source frame timestamp must be
    /// strictly earlier, so a frame stamped exactly at ExpiresAt is dropped.
    /// </summary>
    private bool CanProcess(AnalyticsProcessorResult result)
        => !ExpiresAt.HasValue || result.VideoFrame.SourceFrame.Timestamp < ExpiresAt.Value;

    private Task<bool> TryPushResultAsync(IReadOnlyList<AnalyticsProcessorResult> result)
        => _resultSourceBlock!.SendAsync(result);

    protected override void DisposeBeforeCancel()
    {
        _externalEventsPipe?.Dispose();
    }
}
