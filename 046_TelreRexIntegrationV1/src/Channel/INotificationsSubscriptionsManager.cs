/*
 * Hands out a disposable subscription for a given event mode.
 */
using System;

namespace TelreRex.IntegrationV1.Channel;

internal interface INotificationsSubscriptionsManager
{
	IDisposable Subscribe(EventSubscriptionMode mode);
}
