using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap.ViewModels
{
	/// <summary>
	/// A camera on a map that follows its channel: connection, enabled, signal, and the analytics
	/// channel that analyses its video.
	/// </summary>
	public class ObjectMapRealCameraViewModel : ObjectMapCameraViewModel
	{
		private readonly IChannelsProvider _channelsProvider;
		private IServerChannel _channel;

		public ObjectMapRealCameraViewModel(IObjectMapElement camera, IChannelsProvider channelsProvider) : base(camera)
		{
			_channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
		}

		protected override Task InitializeAsync()
		{
			((INotifyCollectionChanged)_channelsProvider.AllChannels).CollectionChanged += OnChannelsChanged;
			Update();
			return base.InitializeAsync();
		}

		protected override Task CloseAsync()
		{
			((INotifyCollectionChanged)_channelsProvider.AllChannels).CollectionChanged -= OnChannelsChanged;
			SetChannel(null);
			return base.CloseAsync();
		}

		private void OnChannelsChanged(object sender, NotifyCollectionChangedEventArgs e) => Update();

		private void OnChannelPropertyChanged(object sender, PropertyChangedEventArgs e) => Update();

		private void SetChannel(IServerChannel channel)
		{
			if (_channel == channel)
				return;
			if (_channel != null)
				_channel.PropertyChanged -= OnChannelPropertyChanged;
			_channel = channel;
			if (_channel != null)
				_channel.PropertyChanged += OnChannelPropertyChanged;
		}

		private void Update()
		{
			SetChannel(_channelsProvider.FindAnyChannel(Camera.Marker));
			IsServerConnect = _channel?.Server.ServerState is ServerState.Connected or ServerState.ChannelsLoaded;
			IsEnabled = _channel?.IsEnabled == true;
			IsNoSignal = _channel?.IsNoSignal == true;
			AnalyticsModule = _channelsProvider.AllChannels
				.OfType<IAnalyzer>()
				.Where(x => x.ExternalSource == Camera.Marker)
				.SelectMany(x => x.Modules)
				.FirstOrDefault();
		}
	}
}
