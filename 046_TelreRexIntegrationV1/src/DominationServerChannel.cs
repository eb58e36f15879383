using System.ComponentModel;
using TelreRex.Client.SDK;
using TelreRex.IntegrationV1.Channel;
using TelreRex.Play.Video;

namespace TelreRex.IntegrationV1;

/// <summary>
/// A camera channel of a video server: its state and the user's rights on it as the server reports
/// them, and the sessions for its live video and sound, PTZ, sound to the camera, pins and sensors.
/// </summary>
public sealed class DominationServerChannel : NotifyObject, IIPCameraChannel, IDisposable
{
	/// <summary>
	/// How long a detector signal keeps the channel in alarm.
	/// </summary>
	private static readonly TimeSpan AlarmHoldTime = TimeSpan.FromSeconds(1);

	private readonly DominationServer _server;
	private readonly DelayedAction _alarmEnd;
	private readonly Lazy<DominationChannelEventDistributor> _eventDistributor;
	private readonly DominationCameraGpio _gpio;
	private bool _hasAlarm;

	internal TelreRexChannel Channel { get; }

	public event EventHandler<Client.SDK.IPCamErrorArgs>? IPCameraError;

	public DominationServerChannel(TelreRexChannel channel, DominationServer server)
	{
		Channel = channel ?? throw new ArgumentNullException(nameof(channel));
		_server = server ?? throw new ArgumentNullException(nameof(server));
		Marker = Marker.ForCamera(server.Marker, ChannelID);
		UniqueMarker = Marker.ForCamera(server.UniqueMarker, ChannelID);
		Hierarchy = Hierarchy.FromRoot(server.Name);
		_alarmEnd = new DelayedAction(() => HasAlarm = false, AlarmHoldTime);
		_eventDistributor = new Lazy<DominationChannelEventDistributor>(() => new DominationChannelEventDistributor(this));
		_gpio = new DominationCameraGpio(this);
		Channel.PropertyChanged += Channel_PropertyChanged;
		Channel.DetectorSignal += Channel_DetectorSignal;
		Channel.IPCamError += Channel_IPCamError;
	}

	public Marker Marker { get; }

	public Marker UniqueMarker { get; }

	public string Name => Channel.Name;

	public Hierarchy Hierarchy { get; }

	public IServer Server => _server;

	public int ChannelID => Channel.ChannelID;

	public bool IsEnabled => Channel.IsEnabled;

	public bool IsNoSignal => Channel.IsSignalLost;

	public bool HasSubstream => Channel.HasSubstream;

	/// <summary>
	/// The channel's detector fired within the last second.
	/// </summary>
	public bool HasAlarm
	{
		get => _hasAlarm;
		private set => SetProperty(ref _hasAlarm, value);
	}

	public bool HasAudio => AudioInput?.IsEnabled == true;

	public bool IsAdam => Channel.IsAdam;

	public RotationMode RotationMode => (RotationMode)Channel.ImageTransformation;

	public bool CanRealtimeVideo => Channel.CanRealtimeVideo;

	public bool CanControlCamera => Channel.CanControlCamera;

	public bool CanReadArchive => Channel.CanReadArchive;

	public bool CanSetup => Channel.CanSetup;

	public bool CanRealtimeAudio => HasAudio && AudioInput.CanRealtimeVideo;

	public bool CanReadAudioArchive => HasAudio && AudioInput.CanReadArchive;

	public bool CanReadLog => _server.CanReadLogs;

	public bool IsPtz => Channel.IsPtz;

	public bool IsAudioTransmitter => new AudioSenderFactory().CheckForBidirectionalAudio(Channel);

	public ICameraGpio Gpio => _gpio;

	/// <summary>
	/// The server's sound input of the same number, if it has one.
	/// </summary>
	private AudioInputProperties? AudioInput => ChannelID < Channel.Server.Audio.Count ? Channel.Server.Audio[ChannelID] : null;

	public (string host, int port) GetEndpoint() => (Channel.IPAddress, Channel.Port);

	public IChannelInteraction CreateRealtimeSubscription() => new DominationChannelInteraction(this);

	public IEventDistributor GetEventDistributor() => _eventDistributor.Value;

	public IPtzSession StartPtzSession(Action<string> trace) => new DominationPtzSession(Channel.AcquirePTZSession(trace));

	public IRecordingSession StartRecordingSession() =>
		new DominationRecordingSession(new AudioSenderFactory().CreateBidirectionalAudioSender(Channel)
		                               ?? throw new NotSupportedException("The camera takes no sound."));

	public IChannelRecordingModeManager CreateRecordingModeManager(Action<string> log) => NullRecordManager.Instance;

	public IChannelAppearanceManager CreateChannelAppearanceManager(Action<string> log) => new ChannelAppearanceManager(Channel, log);

	private void Channel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
			case nameof(TelreRexChannel.IsSignalLost):
				OnPropertyChanged(nameof(IsNoSignal));
				break;
			case nameof(TelreRexChannel.Name):
			case nameof(TelreRexChannel.IsEnabled):
			case nameof(TelreRexChannel.IsPtz):
				OnPropertyChanged(e.PropertyName);
				break;
		}
	}

	private void Channel_DetectorSignal(object? sender, EventArgs e)
	{
		HasAlarm = true;
		_alarmEnd.Invoke();
	}

	private void Channel_IPCamError(object? sender, TelreRex.IPCamErrorArgs e) =>
		IPCameraError?.Invoke(this, e.ToIPCamErrorArgs(Marker));

	public void Dispose()
	{
		Channel.PropertyChanged -= Channel_PropertyChanged;
		Channel.DetectorSignal -= Channel_DetectorSignal;
		Channel.IPCamError -= Channel_IPCamError;
		_alarmEnd.Dispose();
		_gpio.Dispose();
		if (_eventDistributor.IsValueCreated)
			_eventDistributor.Value.Dispose();
	}
}
