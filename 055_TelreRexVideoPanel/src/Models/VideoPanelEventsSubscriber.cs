using System.Collections.Specialized;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Подписывается на события источников правил выбранного профиля и сообщает о правиле, которому
    /// подошло событие
    /// </summary>
    public sealed class VideoPanelEventsSubscriber : IDisposable
    {
        private readonly IEventSource _eventSource;
        private VideoPanelProfile _selectedProfile;
        private IEventSubscription _subscription;

        public VideoPanelEventsSubscriber(IEventSource eventSource)
        {
            _eventSource = eventSource ?? throw new ArgumentNullException(nameof(eventSource));
        }

        public event Action<VideoPanelDeviceSettings> OnAlarmEvent;

        public VideoPanelProfile SelectedProfile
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

        private static Marker SourceOf(VideoPanelDeviceSettings settings) =>
            settings is VideoPanelPinSettings pinSettings ? pinSettings.PinMarker : settings.SourceMarker;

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
                .ToList() ?? [];

            foreach (var setting in settings)
                OnAlarmEvent?.Invoke(setting);
        }

        private void Unsubscribe()
        {
            if (_subscription is null)
                return;

            _subscription.NewEvent -= SubscriptionOnNewEvent;
            _subscription.Dispose();
            _subscription = null;
        }

        public void Dispose() => SelectedProfile = null;
    }
}
