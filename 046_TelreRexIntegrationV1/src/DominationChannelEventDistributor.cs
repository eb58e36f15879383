using TelreRex.IntegrationV1.Channel;

namespace TelreRex.IntegrationV1;

/// <summary>
/// The alarm and signal events of a channel; while any of them is subscribed, the server sends the
/// channel's detector notifications.
/// </summary>
internal class DominationChannelEventDistributor : BaseEventDistributor
{
	protected override IReadOnlyList<IDominationEventSubscriber> Subscribers { get; }

	public DominationChannelEventDistributor(DominationServerChannel channel)
	{
		var subscriptionsManager = new NotificationsSubscriptionsManager(mode => channel.Channel.DetectorNotifications = mode);
		Subscribers = new IDominationEventSubscriber[]
		{
			new AlarmEventSubscriber(channel, subscriptionsManager),
			new LostSignalEventSubscriber(channel, subscriptionsManager),
			new RestoreSignalEventSubscriber(channel, subscriptionsManager)
		};
	}
}
