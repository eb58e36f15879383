using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics;

/// <summary>
/// The subscription of one analytics channel provider: its events are raised by the analytics
/// event source, which keeps the provider's channels and types in step with it.
/// </summary>
internal sealed class ManualAnalyticsEventSubscription(IAnalyticsChannelProvider channelProvider) : ManualEventSubscription
{
    public IAnalyticsChannelProvider ChannelProvider { get; } = channelProvider ?? throw new ArgumentNullException(nameof(channelProvider));
}
