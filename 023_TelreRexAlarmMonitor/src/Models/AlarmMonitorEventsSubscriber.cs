using System.Collections.Specialized;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.Models
{
	/// <summary>
	/// Подписывается на события источников правил выбранного профиля и сообщает о каждом событии,
	/// которое подходит правилу, вместе с этим правилом
	/// </summary>
	public sealed class AlarmMonitorEventsSubscriber : IDisposable
	{
		private readonly IEventSource _eventSource;
		private AlarmMonitorProfile _selectedProfile;
		private IEventSubscription _subscription;

		public AlarmMonitorEventsSubscriber(IEventSource eventSource)
		{
			_eventSource = eventSource ?? throw new ArgumentNullException(nameof(eventSource));
		}

		public event Action<AlarmMonitorDeviceSettings, MarkerEvent> OnAlarmEvent;

		public AlarmMonitorProfile SelectedProfile
		{
			get => _selectedProfile;
			set
			{
				if (_selectedProfile != null)
					_selectedProfile.Channels.CollectionChanged -= ChannelsOnCollectionChanged;

				_selectedProfile = value;

				if (_selectedProfile != null)
					_selectedProfile.Channels.CollectionChanged += ChannelsOnCollectionChanged;

				Resubscribe();
			}
		}

		private static Marker SourceOf(AlarmMonitorDeviceSettings settings) =>
			settings is AlarmMonitorPinSettings pinSettings ? pinSettings.PinMarker : settings.SourceChannelMarker;

		private void ChannelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Resubscribe();

		private void Resubscribe()
		{
			Unsubscribe();

			var configurations = _selectedProfile?.Channels
				.Where(x => SourceOf(x) != null && x.EventType != null)
				.GroupBy(SourceOf)
				.Select(g => new SubscriptionConfiguration(g.Key, g.Select(x => x.EventType.EventType).Distinct().ToList()))
				.ToList();

			if (configurations is null || configurations.Count == 0)
				return;

			_subscription = _eventSource.Subscribe(configurations);
			_subscription.NewEvent += SubscriptionOnNewEvent;
		}

		private void SubscriptionOnNewEvent(object sender, MarkerEvent ev)
		{
			var settings = _selectedProfile?.Channels
				.Where(x => SourceOf(x) == ev.Source && x.EventType != null && x.EventType.Matches(ev))
				.ToList();

			foreach (var setting in settings ?? new List<AlarmMonitorDeviceSettings>())
				OnAlarmEvent?.Invoke(setting, ev);
		}

		private void Unsubscribe()
		{
			if (_subscription is null)
				return;

			_subscription.NewEvent -= SubscriptionOnNewEvent;
			_subscription.Dispose();
			_subscription = null;
		}

		public void Dispose()
		{
			SelectedProfile = null;
		}
	}
}
