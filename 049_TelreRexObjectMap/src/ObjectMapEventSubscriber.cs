using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// Subscribes to the events of the cameras of the shown map and reports each to the map with
	/// the camera it came from.
	/// </summary>
	public sealed class ObjectMapEventSubscriber : IDisposable
	{
		private readonly IEventSource _eventSource;
		private ObjectMap _objectMap;
		private IEventSubscription _subscription;

		public ObjectMapEventSubscriber(IEventSource eventSource)
		{
			_eventSource = eventSource ?? throw new ArgumentNullException(nameof(eventSource));
		}

		public event Action<ObjectMapCamera, MarkerEvent> OnAlarmEvent;

		public void UpdateObjectMap(ObjectMap objectMap)
		{
			_objectMap = objectMap;
			Unsubscribe();

			var configurations = objectMap?.Cameras
				.GroupBy(x => x.Marker)
				.Select(g => new SubscriptionConfiguration(g.Key, g.SelectMany(x => x.EventTypes).Distinct().ToList()))
				.ToList();
			if (configurations is null || configurations.Count == 0)
				return;

			_subscription = _eventSource.Subscribe(configurations);
			_subscription.NewEvent += SubscriptionOnNewEvent;
		}

		private void SubscriptionOnNewEvent(object sender, MarkerEvent ev)
		{
			foreach (var camera in _objectMap?.Cameras.Where(x => x.Marker == ev.Source).ToList() ?? [])
				OnAlarmEvent?.Invoke(camera, ev);
		}

		private void Unsubscribe()
		{
			if (_subscription is null)
				return;

			_subscription.NewEvent -= SubscriptionOnNewEvent;
			_subscription.Dispose();
			_subscription = null;
		}

		public void Dispose() => UpdateObjectMap(null);
	}
}
