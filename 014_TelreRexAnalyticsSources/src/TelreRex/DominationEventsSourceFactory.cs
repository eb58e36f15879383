/*
 * Builds one DominationEventsSource per analytics channel from services supplied by dependency
 * injection, giving each source its own typed logger.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Services;
// The hardware capabilities that the server implements (HardwareCapabilityService).
using IHardwareCapabilityService = TelreRex.Analytics.Core.IHardwareCapabilityService;

namespace TelreRex.Analytics.Sources.TelreRex;

public class DominationEventsSourceFactory(ILoggerFactory loggerFactory, IAnalyticsEventFactory analyticsEventFactory, 
    ICameraSourceService cameraSourceService, IVideoSourceService videoSourceService, IExternalEventService externalEventService, 
    IHardwareCapabilityService hardwareCapabilityService, IEventToDetectorMappingService eventToDetectorMappingService, 
    IDominationEventsTypeDictionary dominationEventsTypeDictionary)
    : IDominationEventsSourceFactory
{


    /// <summary>
    /// Each call constructs a source that immediately registers itself and starts connecting.
    /// Callers therefore own the result and must dispose it to remove the channel's camera and
    /// video registrations.
    /// </summary>
    public IDominationEventsSource Create(int channelId, [NotNull] Channel channel)
    {
        return new DominationEventsSource(channelId, channel,
            loggerFactory.CreateLogger<DominationEventsSource>(), analyticsEventFactory,
            cameraSourceService, videoSourceService, externalEventService, hardwareCapabilityService,
            eventToDetectorMappingService, dominationEventsTypeDictionary);
    }
}
