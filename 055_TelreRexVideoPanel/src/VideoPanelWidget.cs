using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Виджет видеопанелей: его ID (ключ профиля показа), выбранная панель, идёт ли показ по таймеру,
    /// избранные панели и время показа каждой
    /// </summary>
    [DataContract(Namespace = "", Name = "VideoPanelWidget")]
    public class VideoPanelWidget : Widget
    {
        private static readonly TimeSpan DefaultShowTime = TimeSpan.FromSeconds(10);

        private const double DefaultListWidth = 300;

        private WidgetDescriptor _descriptor = new VideoPanelWidgetDescriptor();

        [DataMember(Name = "ID")]
        private string _id = Guid.NewGuid().ToString("N");

        [DataMember(Name = "SelectedVideoPanelID")]
        private string _selectedVideoPanelID;

        [DataMember(Name = "Playing")]
        private bool _playing;

        [DataMember(Name = "Favorites")]
        private ObservableCollection<string> _favoritesList = new();

        [DataMember(Name = "ShowTimes")]
        private Dictionary<string, TimeSpan> _showTimes = new();

        [DataMember(Name = "ViewsListWidth")]
        private double _viewsListWidth = DefaultListWidth;

        [DataMember(Name = "DeviceListWidth")]
        private double _deviceListWidth = DefaultListWidth;

        public VideoPanelWidget()
        {
            _favoritesList.CollectionChanged += OnFavoritesChanged;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _descriptor = new VideoPanelWidgetDescriptor();
            _id ??= Guid.NewGuid().ToString("N");
            _favoritesList ??= new ObservableCollection<string>();
            _showTimes ??= new Dictionary<string, TimeSpan>();
            _favoritesList.CollectionChanged += OnFavoritesChanged;
            // A missing or zero width from stored data would collapse the list, so it falls back to the default.
            if (double.IsNaN(_viewsListWidth) || Math.Abs(_viewsListWidth) < double.Epsilon) _viewsListWidth = DefaultListWidth;
            if (double.IsNaN(_deviceListWidth) || Math.Abs(_deviceListWidth) < double.Epsilon) _deviceListWidth = DefaultListWidth;
        }

        public override WidgetDescriptor Descriptor => _descriptor;

        public string ID => _id;

        public string SelectedVideoPanelID
        {
            get => _selectedVideoPanelID;
            set => SetProperty(ref _selectedVideoPanelID, value);
        }

        public bool Playing
        {
            get => _playing;
            set => SetProperty(ref _playing, value);
        }

        public double ViewsListWidth
        {
            get => _viewsListWidth;
            set => SetProperty(ref _viewsListWidth, value);
        }

        public double DeviceListWidth
        {
            get => _deviceListWidth;
            set => SetProperty(ref _deviceListWidth, value);
        }

        /// <summary>
        /// IDs of the favourite panels, in the order the user set.
        /// </summary>
        public ObservableCollection<string> FavoritesList => _favoritesList;

        public event EventHandler FavoritesCollectionChanged;

        private void OnFavoritesChanged(object sender, NotifyCollectionChangedEventArgs e) =>
            FavoritesCollectionChanged?.Invoke(this, EventArgs.Empty);

        public bool IsFavorite(Client.SDK.VideoPanel videoPanel) => _favoritesList.Contains(videoPanel.ID);

        public bool CanAddFavorite(Client.SDK.VideoPanel videoPanel) => videoPanel != null && !IsFavorite(videoPanel);

        public void AddFavorite(Client.SDK.VideoPanel videoPanel)
        {
            if (CanAddFavorite(videoPanel))
                _favoritesList.Add(videoPanel.ID);
        }

        public void RemoveFavorite(Client.SDK.VideoPanel videoPanel)
        {
            _favoritesList.Remove(videoPanel.ID);
            _showTimes.Remove(videoPanel.ID);
        }

        /// <summary>
        /// Drops the favourites whose panel the service no longer has.
        /// </summary>
        public void CheckFavorites(IVideoPanelService videoPanelService)
        {
            foreach (var id in _favoritesList.Where(id => videoPanelService.Find(id) is null).ToList())
                _favoritesList.Remove(id);
        }

        public TimeSpan GetShowTime(Client.SDK.VideoPanel videoPanel) =>
            _showTimes.TryGetValue(videoPanel.ID, out var showTime) ? showTime : DefaultShowTime;

        public void SetShowTime(Client.SDK.VideoPanel videoPanel, TimeSpan showTime) => _showTimes[videoPanel.ID] = showTime;
    }
}
