/*
 * Bridges one device channel's video analytics packets into the analytics event pipeline. The
 * constructor wraps the channel's source, registers it with the video source service and starts
 * connecting in the background. Once the source is open, each analytics packet is mapped to an
 * event type, turned into an event by the factory, filtered by the per-channel detector mapping
 * and pushed to the external event service under the channel id. A disconnect detaches the
 * handlers and starts a new connect, while Dispose undoes the registrations and stops
 * reconnecting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core.Services;
using TelreRex.Play;
// The hardware capabilities that the server implements (HardwareCapabilityService).
using IHardwareCapabilityService = TelreRex.Analytics.Core.IHardwareCapabilityService;

namespace TelreRex.Analytics.Sources.TelreRex;

public class DominationEventsSource : IDominationEventsSource, IDisposable
{
    private readonly ILogger<DominationEventsSource> _logger;
    private readonly IAnalyticsEventFactory _analyticsEventFactory;
    private readonly ICameraSourceService _cameraSourceService;
    private readonly IDominationEventParser _parser = new DominationEventParser();
    private readonly IExternalEventService _externalEventService;
    private readonly IVideoSourceService _videoSourceService;
    private readonly IEventToDetectorMappingService _eventToDetectorMappingService;
    private readonly IDominationEventsTypeDictionary _dominationEventsTypeDictionary;
    private readonly TelreRexSource _source;
    private readonly string _eventRouteKey;
    private readonly CancellationTokenSource _connectTokenSource;

    public int AnalyticsChannelId { get; }

    private Channel Channel { get; }

    public DominationEventsSource(int analyticsChannelId, Channel channel, ILogger<DominationEventsSource> logger,
        IAnalyticsEventFactory analyticsEventFactory, ICameraSourceService cameraSourceService,
        IVideoSourceService videoSourceService, IExternalEventService externalEventService,
        IHardwareCapabilityService hardwareCapabilityService, IEventToDetectorMappingService eventToDetectorMappingService,
        IDominationEventsTypeDictionary dominationEventsTypeDictionary)
    {
        AnalyticsChannelId = analyticsChannelId;
        Channel = channel;
        _logger = logger;
        _analyticsEventFactory = analyticsEventFactory;
        _cameraSourceService = cameraSourceService;
        _externalEventService = externalEventService;
        _videoSourceService = videoSourceService;
        _eventToDetectorMappingService = eventToDetectorMappingService;
        _dominationEventsTypeDictionary = dominationEventsTypeDictionary;
        // The source is registered before any connection attempt, so it is listed for the channel
        // even while a connect is pending or has failed.
        _source = new TelreRexSource(Channel.Source, hardwareCapabilityService);
        _source.Configure(VideoSourcePreferences.DefaultAnalyticSourcePreferences);
        videoSourceService.Register(AnalyticsChannelId, _source);
        // Computed once, so every push for this channel uses the channel id as its route key.
        _eventRouteKey = AnalyticsChannelId.ToString();
        _connectTokenSource = new();
        StartConnect();
    }

    /// <summary>
    /// The constructor returns without waiting for the connection to finish.
    /// </summary>
    private void StartConnect() =>
        _ = Task.Run(() => ConnectAsync(_connectTokenSource.Token));

    private async Task ConnectAsync(CancellationToken token)
    {
        await _source.ConnectAsync(token);
        // Handlers are attached only after a successful open; if the source is not open, nothing
        // here retries.
        if (_source.IsOpen)
        {
            _source.VideoAnalytics += OnVideoAnalytics;
            _source.Disconnected += OnDisconnected;
            // Missing camera details only log a warning, and analytics events still flow.
            if (_source.TryGetCameraConnectionInfo(out var cameraSource))
                _cameraSourceService.Register(AnalyticsChannelId, cameraSource);
            else
                _logger.LogWarning("Failed to retrieve camera data {AnalyticsChannelId}", AnalyticsChannelId);
        }
    }

    private void OnDisconnected(object? sender, EventArgs e)
    {
        // Detaching first keeps the handlers from being attached twice when the new connect
        // succeeds and attaches them again.
        _source.VideoAnalytics -= OnVideoAnalytics;
        _source.Disconnected -= OnDisconnected;
        StartConnect();
    }

    private void OnVideoAnalytics(object? sender, VideoAnalyticsPacket e)
    {
        try
        {
            // Packets whose numeric event type is not in the dictionary are dropped silently.
            var type = _dominationEventsTypeDictionary.TryGetValue((int)e.EventType, out var t) 
                ? t 
                : null;
            
            if(type == null)
                return;
            var eventDto = new DominationEventDTO(e.Timestamp, type, e.Description, e.ExtraData);
            // The factory may return null for a packet it cannot turn into an event, and such
            // packets are dropped.
            var aggregatedEvent = _analyticsEventFactory.Create(eventDto, _parser);
            if(aggregatedEvent == null)
                return;
            if (!_eventToDetectorMappingService.IsEventEnabled(Channel, aggregatedEvent.Event))
                return;

            // The push runs on the thread pool so that delivery does not hold up the source's
            // event callback.
            Task.Run(() =>
            {
                _externalEventService.PushAsync(_eventRouteKey, aggregatedEvent);
            });
        }
        catch (Exception ex)
        {
            // Failures are logged and swallowed so that one bad packet does not escape into the
            // source's event raising.
            _logger.LogError(ex, "Error processing video ");
        }
    }

    public void Dispose()
    {
        _cameraSourceService.Remove(AnalyticsChannelId);
        _videoSourceService.Remove(AnalyticsChannelId);
        // Cancelling stops a pending connect. The token source is disposed right after, so it must
        // not be used again.
        _connectTokenSource.Cancel();
        _connectTokenSource.Dispose();
        // Handlers are detached before the source is disposed, so a Disconnected raised during
        // disposal cannot start a new connect.
        _source.VideoAnalytics -= OnVideoAnalytics;
        _source.Disconnected -= OnDisconnected;
        _source.Dispose();
    }
}
