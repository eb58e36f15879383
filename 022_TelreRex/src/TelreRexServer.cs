/*
 * Keeps the client-side model of one server connection: the settings, channels, archive, hardware,
 * audio and security objects, the permission flags computed by an ISecurityChecker, and the
 * request dispatcher used for sending. Incoming messages go through OnNewMessage, which first
 * applies configuration messages and otherwise routes each message to the matching channel,
 * observer or event before raising NewServerMessage. After the base connection succeeds,
 * ConnectAsync tries to switch to a two-adapter dispatcher that uses the server's other address.
 * When IsConnected turns false the per-connection objects and the dispatcher are rebuilt, and when
 * it turns true a timer starts ticking every channel's analytics processor.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using TelreRex.Archive;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Messaging;
using TelreRex.Utils;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.Security;
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex;

public abstract class TelreRexServer : ControlConnection
{
	[NotNull]
	private TelreRexChannels _channels;
	[NotNull]
	private TelreRexServerSettings _settings;
	/// <summary>
	/// Starts from an empty Version and is replaced whenever the settings report a new version.
	/// </summary>
	private DominationVersion _version = new DominationVersion(new Version());
	[NotNull]
	private TelreRexServerConfiguration _configuration;
	[NotNull]
	private TelreRexArchive _archive;
	[NotNull]
	private TelreRexHardware _hardware;
	[NotNull]
	private TelreRexAudioChannels _audio;
	[NotNull]
	private TelreRexAnalytics _analytics;
	private bool _canConnect;
	private bool _canControl;
	private bool _canSetup;
	private bool _canReadLog;
	private bool _canPlayLog;
	private bool _canReadArchive;
	/// <summary>
	/// Exists only while connected: it is created when IsConnected turns true and disposed when it
	/// turns false.
	/// </summary>
	private Timer _analyticsMessagesProcessorsTimer;

	#region Settings

	/// <summary>
	/// Reads _requestDispatcher through a delegate on each use, so it follows every swap of that
	/// field without being recreated.
	/// </summary>
	private readonly SessionMessageDispatcher _dispatcher;
	/// <summary>
	/// Swapped at runtime, first for the two-adapter dispatcher after a successful secondary
	/// connect and then for a fresh initial dispatcher on disconnect.
	/// </summary>
	private protected IRequestDispatcher _requestDispatcher;
	private readonly DisksStateObserver _disksStateObserver;
	private readonly TelreRexServerLogMessageEventDispatcher _logMessageEventDispatcher;
	private readonly TelreRexServerUserActionEventDispatcher _userActionEventDispatcher;

	[NotNull]
	internal abstract ITransport CreateTransport([CanBeNull] string address);

	[NotNull]
	internal abstract ITransport CreatePlayerConnection();

	[CanBeNull]
	internal abstract NetworkAdaptersRestriction? GetAdaptersRestriction();

	/// <summary>
	/// Raised from Close before the base close runs.
	/// </summary>
	public event Action<TelreRexServer> BeforeDisconnect;
	[PublicAPI]
	public event EventHandler<Exception> SecondaryNetworkAdapterError;
	internal void OnSecondaryNetworkAdapterError(Exception ex)
	{
		SecondaryNetworkAdapterError?.Invoke(this, ex);
	}

	/// <summary>
	/// Событие возникает при получении сообщения о событии на сервере
	/// </summary>
	[PublicAPI]
	public event Action<TelreRexServer, LogMessage> LogMessage
	{
		// Handlers are stored on the readonly dispatcher, so subscriptions persist across
		// reconnects even though the other per-connection objects are replaced.
		add => _logMessageEventDispatcher.LogMessage += value;
		remove => _logMessageEventDispatcher.LogMessage -= value;
	}

	/// <summary>
	/// Событие срабатывает при получении от сервера сообщении о действиях пользователя
	/// </summary>
	[PublicAPI]
	public event Action<TelreRexServer, LogMessage> UserAction
	{
		add => _userActionEventDispatcher.UserAction += value;
		remove => _userActionEventDispatcher.UserAction -= value;
	}

	[PublicAPI]
	public event Action<TelreRexServer, TimeRange> ArchiveRecordAdded;

	[PublicAPI]
	public event Action<TelreRexServer, TimeRange> ArchiveRecordRemoved;

	[NotNull]
	public string Host { get; }

	public ushort Port { get; }

	/// <summary>
	/// The private setters below swap in fresh objects when the connection drops, and each passes
	/// its own name to SetProperty.
	/// </summary>
	[NotNull]
	public TelreRexServerConfiguration Configuration
	{
		get => _configuration;
		private set => SetProperty(ref _configuration, value, nameof(Configuration));
	}

	[ServerSetting("server")]
	[NotNull]
	public TelreRexServerSettings Settings
	{
		get => _settings;
		private set => SetProperty(ref _settings, value, nameof(Settings));
	}

	[ServerSetting("video")]
	[NotNull]
	public TelreRexChannels Channels
	{
		get => _channels;
		private set => SetProperty(ref _channels, value, nameof(Channels));
	}

	[ServerSetting("audio")]
	[NotNull]
	public TelreRexAudioChannels Audio
	{
		get => _audio;
		private set => SetProperty(ref _audio, value, nameof(Audio));
	}

	[ServerSetting("anal")]
	[NotNull]
	internal TelreRexAnalytics Analytics
	{
		get => _analytics;
		private set => SetProperty(ref _analytics, value, nameof(Analytics));
	}

	[ServerSetting("recorder")]
	[NotNull]
	public TelreRexArchive Archive
	{
		get => _archive;
		private set => SetProperty(ref _archive, value, nameof(Archive));
	}

	[ServerSetting("hw")]
	[NotNull]
	public TelreRexHardware Hardware
	{
		get => _hardware;
		private set => SetProperty(ref _hardware, value, nameof(Hardware));
	}

	[ServerSetting("security")]
	[NotNull]
	public TelreRexSecurity Security
	{
		get => _security;
		private set => SetProperty(ref _security, value, nameof(Security));
	}

	#endregion

	#region Security

	[NotNull]
	private TelreRexSecurity _security;

	[PublicAPI]
	public bool CanConnect
	{
		get => _canConnect;
		private set => SetProperty(ref _canConnect, value, nameof(CanConnect));
	}

	[PublicAPI]
	public bool CanControl
	{
		get => _canControl;
		private set => SetProperty(ref _canControl, value, nameof(CanControl));
	}

	[PublicAPI]
	public bool CanReadArchive
	{
		get => _canReadArchive;
		private set => SetProperty(ref _canReadArchive, value, nameof(CanReadArchive));
	}

	[PublicAPI]
	public bool CanSetup
	{
		get => _canSetup;
		private set => SetProperty(ref _canSetup, value, nameof(CanSetup));
	}

	[PublicAPI]
	public bool CanReadLog
	{
		get => _canReadLog;
		private set => SetProperty(ref _canReadLog, value, nameof(CanReadLog));
	}

	[PublicAPI]
	public bool CanPlayLog
	{
		get => _canPlayLog;
		private set => SetProperty(ref _canPlayLog, value, nameof(CanPlayLog));
	}

	/// <summary>
	/// Each updater asks SecurityChecker and then refreshes the flags derived from it, so the log
	/// flags are recomputed after connect, setup and archive permission changes.
	/// </summary>
	internal void UpdateCanConnect()
	{
		CanConnect = SecurityChecker.CanConnectServer();
		UpdateCanReadLog();
		UpdateCanPlayLog();
	}

	internal void UpdateCanSetup()
	{
		CanSetup = SecurityChecker.CanSetupServer();
		UpdateCanReadLog();
		UpdateCanPlayLog();
	}

	internal void UpdateCanPlay()
	{
		CanReadArchive = SecurityChecker.CanPlayServerArchive();
		UpdateCanPlayLog();
	}

	internal void UpdateCanControl()
	{
		CanControl = SecurityChecker.CanControlServer();
	}

	internal void UpdateCanReadLog()
	{
		bool canReadLog = SecurityChecker.CanReadLog();

		CanReadLog = canReadLog;
		UpdateCanPlayLog();
	}

	internal void UpdateCanPlayLog()
	{
		bool canPlayLog = SecurityChecker.CanPlayLogArchive();

		CanPlayLog = canPlayLog;
	}

	/// <summary>
	/// Recomputes every flag. Because the single updaters cascade, one call evaluates CanPlayLog
	/// seven times and CanReadLog three times.
	/// </summary>
	internal void UpdateSecurity()
	{
		UpdateCanConnect();
		UpdateCanSetup();
		UpdateCanPlay();
		UpdateCanControl();
		UpdateCanReadLog();
		UpdateCanPlayLog();
	}

	#endregion

	/// <summary>
	/// The raw version from settings; Version wraps the same value in a DominationVersion, which
	/// the feature checks take.
	/// </summary>
	[NotNull]
	public Version DisplayVersion => Settings.Version;

	[NotNull]
	public DominationVersion Version
	{
		get => _version;
		private set => SetProperty(ref _version, value, nameof(Version));
	}

	public DateTime Time => Settings.Time;

	public TimeSpan TimeOffset => Settings.TimeOffset;

	public TelreRexAutomation Automation { get; }

	public TelreRexServerAdministrativeMethods AdministrativeMethods { get; }

	/// <summary>
	/// Old servers get detector subscribe and unsubscribe commands sent as-is; see SendRequest.
	/// </summary>
	internal bool IsOldServer => ProtocolVersion == 0;
	internal ISecurityChecker SecurityChecker { get; private protected set; }

	internal event EventHandler<IPCamErrorArgs> IPCamError;

	private void PerformIPCamError(IPCamErrorArgs args)
	{
		IPCamError?.Invoke(this, args);
	}

	public string JunkSettingForTheNextTryToConnect { get; set; }

	/// <summary>
	/// The security checker factory and the event dispatchers receive this partly built server, so
	/// the objects they may touch are created first.
	/// </summary>
	protected TelreRexServer([NotNull] string host, ushort port, Func<TelreRexServer, ISecurityChecker> createSecurityChecker)
	{
		if (host == null)
			throw new ArgumentNullException(nameof(host));

		// Accepts ports 1 through 65534; 0 and 65535 throw.
		if (port <= 0 || port == ushort.MaxValue)
			throw new ArgumentOutOfRangeException(nameof(port));

		Host = host;
		Port = port;

		_configuration = new TelreRexServerConfiguration(this);
		_archive = new TelreRexArchive(this);
		_channels = new TelreRexChannels(this);
		_hardware = new TelreRexHardware();
		_audio = new TelreRexAudioChannels(this);
		_analytics = new TelreRexAnalytics();

		Automation = new TelreRexAutomation(this);
		// Calls a virtual method from the constructor, so an override runs before the derived
		// constructor body and must not depend on its fields.
		AdministrativeMethods = CreateAdministrativeMethods();

		_security = new TelreRexSecurity();
		SecurityChecker = createSecurityChecker(this);

		// The initial dispatcher is set here and set again after every disconnect.
		_requestDispatcher = RequestDispatcherFactory.CreateInitialDispatcher(this);

		_dispatcher = new SessionMessageDispatcher(getDispatcher: () => _requestDispatcher);

		_settings = new TelreRexServerSettings(this);
		// Forwards selected settings changes as this server's own property changes;
		// OnPropertyChanged moves the handler to each new settings object.
		_settings.PropertyChanged += Settings_PropertyChanged;

		_disksStateObserver = new DisksStateObserver(this);

		_logMessageEventDispatcher = new TelreRexServerLogMessageEventDispatcher(this, _dispatcher);
		_userActionEventDispatcher = new TelreRexServerUserActionEventDispatcher(this, _dispatcher);
	}

	[NotNull]
	virtual protected TelreRexServerAdministrativeMethods CreateAdministrativeMethods()
	{
		return new TelreRexServerAdministrativeMethods(this);
	}

	/// <summary>
	/// Only Time, TimeOffset and Version are forwarded; other settings changes are ignored here.
	/// </summary>
	private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
			case nameof(TelreRexServerSettings.Time):
				OnPropertyChanged(nameof(Time));
				return;

			case nameof(TelreRexServerSettings.TimeOffset):
				OnPropertyChanged(nameof(TimeOffset));
				return;

			case nameof(TelreRexServerSettings.Version):
				// A version change rebuilds Version from the new value and then announces
				// DisplayVersion.
				Version = new DominationVersion(Settings.Version);
				OnPropertyChanged(nameof(DisplayVersion));
				return;
		}
	}

	/// <summary>
	/// Returns an in-process session rather than a network transport. Its requests go to the
	/// session dispatcher with the current access level and channel count, and cancelling it
	/// removes all of its subscriptions there.
	/// </summary>
	internal virtual ITransport CreateRealtimeConnection()
	{
		return new TelreRexFakeSession(
			sendRequest: (session, request) => _dispatcher.OnFakeSend(session, request, AccessLevel, Channels.Count),
			subscriptionCanceled: session => _dispatcher.UnsubscribeAll(session), AccessLevel);
	}

	/// <summary>
	/// For servers with a non-zero protocol version, detector subscribe and unsubscribe requests
	/// are handed to the session dispatcher instead of the base send. Every other request, and all
	/// requests to old servers, go to the base send.
	/// </summary>
	internal override void SendRequest(ISerializableCommand request)
	{
		if (IsOldServer == false)
		{
			switch (request)
			{
				case SubscribeDetectorCommand message:
					_dispatcher.SubscribeNotifications(message.ChannelID, message.Mode);
					return;

				case UnsubscribeDetectorCommand unsubscribeDetector:
					_dispatcher.UnsubscribeNotifications(unsubscribeDetector.ChannelID);
					return;
			}
		}

		base.SendRequest(request);
	}

	private static readonly TimeSpan AnalyticsMessagesProcessorsTimerInterval = TimeSpan.FromMilliseconds(value: 250);

	/// <summary>
	/// Measures the primary connect time so the secondary adapter attempt can use a timeout scaled
	/// to it.
	/// </summary>
	public override async Task ConnectAsync(CancellationToken cancellationToken)
	{
		Stopwatch stopWatch = Stopwatch.StartNew();
		await base.ConnectAsync(cancellationToken).ConfigureAwait(false);
		stopWatch.Stop();

		await TryUseSecondNetworkAdapter(cancellationToken, stopWatch);
	}

	/// <summary>
	/// Runs only when the server reports a second adapter with an IP4 address and the host matches
	/// either IP or IP4; the other of the two addresses is then tried.
	/// </summary>
	private async Task TryUseSecondNetworkAdapter(CancellationToken cancellationToken, Stopwatch stopWatch)
	{
		if (Settings.HasNetworkAdapter4 == false || string.IsNullOrWhiteSpace(Settings.IP4))
			return;

		bool hostIsIp4 = Host == Settings.IP4;

		if (Host != Settings.IP && hostIsIp4 == false)
			return;

		string anotherAddress = hostIsIp4 ? Settings.IP : Settings.IP4;

		// The timeout is the primary connect time clamped to 1000–8000 ms: 300 ms gives 1000, 3500
		// gives 3500 and 12000 gives 8000.
		using (var cts = new CancellationTokenSource(Math.Min(val1: 8000, Math.Max(val1: 1000, (int)stopWatch.ElapsedMilliseconds))))
		using (CancellationTokenRegistration _ = cancellationToken.Register(cts.Cancel))
		{
			try
			{
				_requestDispatcher = await RequestDispatcherFactory.ConnectTwoAdaptersDispatcherAsync(this, anotherAddress, cts.Token);
			}
			catch (Exception e)
			{
				SecondaryNetworkAdapterError?.Invoke(this, e);
			}
		}
	}

	/// <summary>
	/// Configuration messages are consumed first and only raise NewServerMessage. Every other
	/// message, including ones for unknown channels, reaches NewServerMessage after the switch.
	/// </summary>
	internal override void OnNewMessage(TelreRexMessage msg)
	{
		if (UpdateConfiguration(msg))
		{
			NewServerMessage?.Invoke(this, msg);
			return;
		}

		switch (msg)
		{
			case DiskInfoMessage diskInfoMessage:
				_disksStateObserver.UpdateState(diskInfoMessage.Summary, diskInfoMessage.Disks);
				break;

			case PTZPresets message:
				Channels.OnPresetsReceived(message);
				break;

			case CameraStatistics statistics:
				Channels.UpdateStatistics(statistics);
				break;

			case TelreRexImageBlock message:

				// Channel state is updated only for a known source number, but the block goes to
				// the session dispatcher either way.
				if (Channels.TryGetAt(message.SourceNumber, out TelreRexChannel cam))
				{
					cam.IsSignalLost = message.Detector == 2;
					cam.AnalyticsMessagesProcessor.OnImageBlockReceived(message);
					cam.UpdateCodecStatistic(message.IsSubstream, message.ImageCodecType);
				}

				_dispatcher.Process(message);

				break;

			case TelreRexAudioPacket audioPacket:
				_dispatcher.Process(audioPacket);
				break;

			// A negative channel ID reports a server-level error through IPCamError, with no
			// signal status callbacks.
			case IPCameraSignal message when message.ChannelID < 0:
				IPCameraSignalMessageProcessor.Process(message, PerformIPCamError, updateSignalStatus: null, sendDisableResync: null);
				break;

			// Guarded cases skip unknown channels; such a message matches no later case and just
			// reaches NewServerMessage.
			case IPCameraSignal message when Channels.TryGetAt(message.ChannelID, out cam):
				IPCameraSignalMessageProcessor.Process(message, cam.PerformIPCamError, () => { cam.IsSignalLost = false; }, () => { cam.IsSignalLost = true; });
				break;

			case ChannelIOSignal message when Channels.TryGetAt(message.ChannelID, out cam):
				cam.GpioProps.ProcessSignal(message);
				break;

			case NoSignalSignal signal when Channels.TryGetAt(signal.ChannelID, out cam):
				cam.IsSignalLost = true;
				break;

			case SignalRestoreSignal signal when Channels.TryGetAt(signal.ChannelID, out cam):
				cam.IsSignalLost = false;
				break;

			case DetectorSignal message when Channels.TryGetAt(message.ChannelID, out cam):
				cam.PerformDetectorSignal();
				break;

			case VideoAnalyticsMessage message:
				// Messages are converted with the server's time offset and queued on the channel,
				// whose processor is ticked by the 250 ms timer.
				if (CanProcess(message) && Channels.TryGetAt(message.ChannelID, out cam))
					cam.AnalyticsMessagesProcessor.Enqueue(AnalyticsConverter.Convert(message, TimeOffset));
				break;

			// Replies with a negative camera number go to the server-level OnvifReply event
			// instead of a channel.
			case OnvifMessage message when message.Packet.camno < 0:
				OnvifReply?.Invoke(this, message);
				break;

			case OnvifMessage message when Channels.TryGetAt(message.Packet.camno, out cam):
				cam.PerformOnvifReply(message);
				break;

			case RemoveFileSignal removed:
				ArchiveRecordRemoved?.Invoke(this, new TimeRange(removed.File.BeginTime, removed.File.EndTime));
				break;

			case AddFileSignal added:
				ArchiveRecordAdded?.Invoke(this, new TimeRange(added.File.BeginTime, added.File.EndTime));
				break;
		}

		NewServerMessage?.Invoke(this, msg);
	}

	private static bool CanProcess([NotNull] VideoAnalyticsMessage msg)
	{
		// 'nva:' - 'TelreRexAnalytics' - Obsolete
		return !msg.Description.StartsWith("nva:");
	}

	/// <summary>
	/// Returns true when the message was a single setting reply, a full settings dump or a removal,
	/// so the caller stops routing it.
	/// </summary>
	private bool UpdateConfiguration(TelreRexMessage msg)
	{
		switch (msg)
		{
			case ValueReply reply:
				Configuration.AddSetting(reply.Key, reply.Value);
				ValueReplyProcessor.Process(reply, Channels);
				return true;

			case AllSettingsMessage message:
				foreach (KeyValuePair<string, string> kvp in message.Settings)
					Configuration.AddSetting(kvp.Key, kvp.Value);
				return true;

			case RemovedSignal signal:
				Configuration.RemoveSetting(signal.Key);
				return true;
		}

		return false;
	}

	internal event EventHandler<TelreRexMessage> NewServerMessage;

	internal event EventHandler<OnvifMessage> OnvifReply;

	/// <summary>
	/// Reacts only to IsConnected changes, after the base notification has run.
	/// </summary>
	protected override void OnPropertyChanged([CanBeNull] string propertyName)
	{
		base.OnPropertyChanged(propertyName);

		if (propertyName != nameof(IsConnected))
			return;

		if (IsConnected == false)
		{
			_analyticsMessagesProcessorsTimer?.Dispose();
			// The old dispatcher is disposed and replaced, so a later connect starts from the
			// initial dispatcher again.
			_requestDispatcher.Dispose();
			_requestDispatcher = RequestDispatcherFactory.CreateInitialDispatcher(this);

			// Per-connection objects, settings and security are rebuilt so state from the lost
			// session does not carry over; the readonly event dispatchers are kept.
			Configuration = new TelreRexServerConfiguration(this);
			Archive = new TelreRexArchive(this);
			Channels = new TelreRexChannels(this);
			Hardware = new TelreRexHardware();
			Audio = new TelreRexAudioChannels(this);

			// The handler is detached from the old settings before replacement, so the old object
			// no longer forwards changes.
			Settings.PropertyChanged -= Settings_PropertyChanged;
			Settings = new TelreRexServerSettings(this);
			Settings.PropertyChanged += Settings_PropertyChanged;

			Security = new TelreRexSecurity();
		}
		else
		{
			// Each tick runs on a thread-pool thread and may run alongside message handling.
			_analyticsMessagesProcessorsTimer = new Timer(AnalyticsMessagesProcessorsTick, state: null, AnalyticsMessagesProcessorsTimerInterval, AnalyticsMessagesProcessorsTimerInterval);
		}
	}

	protected override void Close(CloseReason reason, Exception exception)
	{
		BeforeDisconnect?.Invoke(this);
		base.Close(reason, exception);
	}

	private void AnalyticsMessagesProcessorsTick(object state)
	{
		foreach (TelreRexChannel camera in Channels)
			camera.AnalyticsMessagesProcessor.Tick();
	}

	[PublicAPI]
	public Task<T> ApplySettingsAsync<T>(SettingsSnapshot<T> settingsSnapshot, Action<string> trace, bool suppressReconnection, CancellationToken cancellationToken)
	{
		EnsureConnected();
		settingsSnapshot.Trace = trace;
		settingsSnapshot.SuppressReconnection = suppressReconnection;
		return settingsSnapshot.ApplyAsync(this, cancellationToken);
	}

	[PublicAPI]
	public Task<DisksStates> GetDisksStatesAsync(CancellationToken cancellationToken)
	{
		return _disksStateObserver.GetDisksStatesAsync(cancellationToken);
	}
}

/// <summary>
/// Sends server commands fire-and-forget through the server's SendRequest; none of them waits for a
/// reply.
/// </summary>
[PublicAPI]
public class TelreRexServerAdministrativeMethods
{
	private protected readonly TelreRexServer _server;

	internal TelreRexServerAdministrativeMethods(TelreRexServer server)
	{
		_server = server;
	}

	public void RestartServer()
	{
		// A false value sends empty HALT text, a normal halt; RebootServer passes true, which sends
		// "1" to force a reboot.
		_server.SendRequest(new RebootCommand(forceReboot: false));
	}

	public void RebootServer()
	{
		_server.SendRequest(new RebootCommand(forceReboot: true));
	}

	public void SaveSystemConfiguration()
	{
		// SaveSystemConfiguration and SaveUserConfiguration differ only in the configuration name
		// they pass.
		_server.SendRequest(new SaveConfigurationCommand("current"));
	}

	public void SaveUserConfiguration()
	{
		_server.SendRequest(new SaveConfigurationCommand("user"));
	}

	public void ReadUserConfiguration()
	{
		_server.SendRequest(new ReadConfigurationCommand("user"));
	}
}
