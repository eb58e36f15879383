using System.Runtime.CompilerServices;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.ExternalEventSource;

/// <summary>
/// The events of a video server's channel in place of its video: the channel's event source
/// (made by the domination events source factory, where the server has one) pushes them to the
/// external event service under the channel's number; each becomes one result, its frame the
/// event's snapshot where the file is there, else a blank picture.
/// </summary>
[UriAnalyticsResultSource("telrerex")]
public sealed class ExternalEventsResultSource : IAnalyticsResultSource
{
    private readonly IExternalEventService _events;
    private readonly IConfigurationProvider _configuration;
    private readonly IDominationEventsSourceFactory? _eventSources;
    private IDominationEventsSource? _eventSource;
    private int _channelId;

    public ExternalEventsResultSource(IExternalEventService events, IConfigurationProvider configuration,
        IDominationEventsSourceFactory? eventSources)
    {
        _events = events ?? throw new ArgumentNullException(nameof(events));
        _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        _eventSources = eventSources;
    }

    public void Initialize(ChannelSourceInfo sourceConfiguration)
    {
        _channelId = sourceConfiguration.ChannelId;
        if (_eventSources != null && _configuration.CurrentConfiguration.Channels.TryGetValue(_channelId, out var channel))
            _eventSource = _eventSources.Create(_channelId, channel);
    }

    public async IAsyncEnumerable<AnalyticsProcessorResult> ProcessAsync([EnumeratorCancellation] CancellationToken cancellationToken)
    {
        await foreach (var aggregated in _events.PopAsync(_channelId.ToString(), cancellationToken))
        {
            var frame = new VideoFrame(Snapshot(aggregated.SnapshotPath))
            {
                Timestamp = aggregated.Event is FrameEvent frameEvent ? frameEvent.EventTime : DateTime.Now
            };
            yield return new AnalyticsProcessorResult(new AnalyzeFrame(frame, true), true, new[] { aggregated.Event }, Array.Empty<AnalyticsObject>());
        }
    }

    private static RasterImage Snapshot(string? path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return RasterImage.CreateBgr24(10, 10);
        using var image = Image.Load<Bgr24>(path);
        var pixels = new byte[image.Width * image.Height * 3];
        image.CopyPixelDataTo(pixels);
        var raster = RasterImage.CreateBgr24(image.Width, image.Height);
        raster.Data.CopyFrom(pixels);
        return raster;
    }

    public void Dispose() => _eventSource?.Dispose();
}
