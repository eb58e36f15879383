using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Service responsible for checking which event types should be gathered and emitted by
/// the pipeline.
/// </summary>
public interface IEventToDetectorMappingService
{
    /// <summary>
    /// Decided per channel, so one event type may be enabled differently between channels.
    /// </summary>
    bool IsEventEnabled(Channel channel, AnalyticsEvent analyticsEvent);
}
