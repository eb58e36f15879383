using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics;

/// <summary>
/// The live analytics events of the connected servers (AnalyticsEventSource).
/// </summary>
public interface IAnalyticsEventSource : IDisposable
{
    /// <summary>
    /// A subscription to the events of what the provider tracks, following its changes; the caller
    /// disposes it.
    /// </summary>
    IEventSubscription CreateSubscription(IAnalyticsChannelProvider channelProvider);
}
