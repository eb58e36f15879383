/*
 * Keeps the list of live notification subscriptions and pushes the highest requested mode to the
 * detector through the callback given at construction. Subscribing adds the new mode to the list
 * and resends the maximum. Disposing a subscription removes it and resends the maximum of what
 * remains, or null once the list is empty. All of this happens under one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Messaging;

namespace TelreRex.IntegrationV1.Channel;

internal class NotificationsSubscriptionsManager : INotificationsSubscriptionsManager
{
	private readonly Action<DetectorSubscriptionMode?> _setDetectorMode;
	private readonly object _notificationsSubscriptionsSyncRoot = new object();
	private readonly List<NotificationsSubscription> _notificationsSubscriptions = new List<NotificationsSubscription>();

	public NotificationsSubscriptionsManager(Action<DetectorSubscriptionMode?> setDetectorMode)
	{
		_setDetectorMode = setDetectorMode;
	}

	private NotificationsSubscription CreateNotificationsSubscription(EventSubscriptionMode mode)
	{
		return new NotificationsSubscription(mode, sender =>
		{
			lock (_notificationsSubscriptionsSyncRoot)
			{
				_notificationsSubscriptions.Remove(sender);
				// Disposing the same subscription twice finds nothing to remove and just resends
				// the current maximum.
				var maxMode = _notificationsSubscriptions.Aggregate((EventSubscriptionMode?)null, (acc, item) => MaxFunc(acc, item.Mode));

				// Failures while lowering the mode are swallowed here, so Dispose never throws.
				try { _setDetectorMode(Convert(maxMode)); }
				catch (Exception) { /* ignore */ }
			}
		});
	}

	public IDisposable Subscribe(EventSubscriptionMode mode)
	{
		lock (_notificationsSubscriptionsSyncRoot)
		{
			var maxMode = _notificationsSubscriptions.Aggregate((EventSubscriptionMode?)null, (acc, item) => MaxFunc(acc, item.Mode));
			maxMode = MaxFunc(maxMode, mode);

			// Unlike the removal path, an exception here reaches the caller, and the subscription
			// is then never added.
			_setDetectorMode(Convert(maxMode));

			var subscription = CreateNotificationsSubscription(mode);
			_notificationsSubscriptions.Add(subscription);

			return subscription;
		}
	}

	public void Dispose()
	{
		lock (_notificationsSubscriptionsSyncRoot)
		{
			// Nothing is cleared and the callback is not called when the list is already empty.
			if (_notificationsSubscriptions.Count == 0)
				return;

			_notificationsSubscriptions.Clear();

			try { _setDetectorMode(null); }
			catch (Exception) { /* ignore */ }
		}
	}

	private static DetectorSubscriptionMode? Convert(EventSubscriptionMode? mode)
	{
		return mode switch
		{
			EventSubscriptionMode.WithoutImage => DetectorSubscriptionMode.WithoutImage,
			EventSubscriptionMode.WithSubstreamImage => DetectorSubscriptionMode.WithSubstreamImage,
			EventSubscriptionMode.WithMainstreamImage => DetectorSubscriptionMode.WithMainstreamImage,
			_ => null
		};
	}

	private static Func<T?, T?, T?> Lift<T>(Func<T, T, T> func) where T : struct
	{
		// A null argument acts as the identity. For example, MaxFunc(null, WithSubstreamImage)
		// gives WithSubstreamImage, and MaxFunc(null, null) gives null.
		return (a, b) => a.HasValue ? (b.HasValue ? func(a.Value, b.Value) : a.Value) : b;
	}

	/// <summary>
	/// Compares the enum's integer values, so MaxFunc(WithoutImage, WithMainstreamImage) is 2,
	/// which is WithMainstreamImage.
	/// </summary>
	private static readonly Func<EventSubscriptionMode?, EventSubscriptionMode?, EventSubscriptionMode?> MaxFunc
		= Lift<EventSubscriptionMode>((x, y) => (EventSubscriptionMode)Math.Max((int)x, (int)y));

	private class NotificationsSubscription : IDisposable
	{
		private readonly Action<NotificationsSubscription> _onDispose;
		public EventSubscriptionMode Mode { get; }

		public NotificationsSubscription(EventSubscriptionMode mode, Action<NotificationsSubscription> onDispose)
		{
			Mode = mode;
			_onDispose = onDispose;
		}

		public void Dispose() => _onDispose(this);
	}
}
