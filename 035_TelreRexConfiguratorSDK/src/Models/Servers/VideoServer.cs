using System.Collections.ObjectModel;
using System.Net;
using Catel.Services;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers.VideoServerSettings.Automation;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Settings.Automation;
using TelreRex.Settings.Onvif;
using TelreRex.UICommon.Collections;

namespace TelreRex.Configurator.SDK.Models.Servers;

/// <summary>
/// A recording server of the configurator, over the protocol's DirectConnectedServer. Its channels,
/// adapter states and disk watcher are built when it connects and torn down when it disconnects;
/// a new connection point takes a new DirectConnectedServer.
/// </summary>
public class VideoServer : ServerBase, IVideoServer
{
	private static readonly TimeSpan DisksRefreshPeriod = TimeSpan.FromSeconds(5);

	private readonly AdvancedObservableCollection<IVideoChannel> _videoChannels = new();
	private DirectConnectedServer _server;
	private EthernetAdaptersStates _ethernetAdaptersStates;
	private IDisksInfo _diskStates;
	private UsersManagement _usersManagement;
	private TelreRexServerSettings _settings;

	public override event Action Connected;

	public override event Action Disconnected;

	public VideoServer(ServerHostInfo serverHostInfo) : base(serverHostInfo)
	{
		VideoChannels = new ReadOnlyObservableCollection<IVideoChannel>(_videoChannels);
		_server = CreateServer();
	}

	/// <summary>
	/// The protocol connection that the settings pages work on.
	/// </summary>
	public DirectConnectedServer Server => _server;

	public ReadOnlyObservableCollection<IVideoChannel> VideoChannels { get; }

	public EthernetAdaptersStates EthernetAdaptersStates
	{
		get => _ethernetAdaptersStates;
		private set => SetProperty(ref _ethernetAdaptersStates, value);
	}

	public IDisksInfo DiskStates
	{
		get => _diskStates;
		private set => SetProperty(ref _diskStates, value);
	}

	public bool IsConnected => _server.IsConnected;

	public bool IsDiscoveredOnvifCamerasSupported => TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version);

	public bool HasAdditionalNetworkAdaptersForCameras => _server.Settings.HasNetworkAdapter2;

	public bool IsDiskInfoSupported => TelreRexServerFeatures.ExtendedDriveInfo(_server.Version);

	/// <summary>
	/// Logs in with Credentials. A refused login leaves BadAuthorization, a full server
	/// ConnectionsLimitReached, any other failure Disconnected; the exception goes on to the caller.
	/// </summary>
	public override async Task ConnectAsync(CancellationToken cancellationToken)
	{
		if (Credentials != null)
			_server.SetCredentials(Credentials.Login ?? string.Empty, Credentials.Password ?? string.Empty);
		ServerState = ServerState.Connecting;
		try
		{
			await _server.ConnectAsync(cancellationToken).ConfigureAwait(false);
		}
		catch (UnauthorizedAccessException)
		{
			ServerState = ServerState.BadAuthorization;
			throw;
		}
		catch (ConnectionLimitException)
		{
			ServerState = ServerState.ConnectionsLimitReached;
			throw;
		}
		catch (Exception)
		{
			ServerState = ServerState.Disconnected;
			throw;
		}
		OnConnected();
	}

	public override void Disconnect()
	{
		if (_server.IsConnected)
			_server.Close();
	}

	/// <summary>
	/// Closes the connection without reporting it and points a new protocol connection at the new
	/// host and port; the server is then Disconnected until it is connected again.
	/// </summary>
	public override void ChangeConnectionPoint(string newHost, uint newPort)
	{
		using (IgnoreServerStateChanging())
		{
			Disconnect();
		}
		_server.Disconnected -= ServerOnDisconnected;
		Host = newHost;
		Port = newPort;
		_server = CreateServer();
		ServerState = ServerState.Disconnected;
	}

	public override void Dispose()
	{
		base.Dispose();
		_server.Disconnected -= ServerOnDisconnected;
	}

	private DirectConnectedServer CreateServer()
	{
		var server = new DirectConnectedServer(Host, (ushort)Port, new NetworkCredential("root", DefaultConstants.DefaultPassword));
		server.Disconnected += ServerOnDisconnected;
		return server;
	}

	private void OnConnected()
	{
		// The name follows the connection's caption, as a rename on the common settings page changes it.
		_settings = _server.Settings;
		_settings.PropertyChanged += SettingsOnPropertyChanged;
		Name = _settings.Caption;
		DisplayVersion = _server.DisplayVersion;
		NoNet = _server.Settings.NoNet;
		IsRootHasDefaultPassword = Credentials?.Login == "root" && Credentials.Password == DefaultConstants.DefaultPassword;
		_videoChannels.AddItems(_server.Channels.Select(channel => new VideoChannel(channel, this, _server.Audio[channel.ChannelID])).ToArray());
		EthernetAdaptersStates = new EthernetAdaptersStates(this, _ethernetWarnings);
		if (IsDiskInfoSupported)
			DiskStates = new DisksInfoWatcher(_server, DisksRefreshPeriod, _disksWarnings);
		ServerState = ServerState.Connected;
		OnPropertyChanged(nameof(IsConnected));
		Connected?.Invoke();
	}

	private void SettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(TelreRexServerSettings.Caption))
			Name = ((TelreRexServerSettings)sender).Caption;
	}

	/// <summary>
	/// Also ends a ChangeConnectionPoint or Dispose of a connected server, which close the connection.
	/// </summary>
	private void ServerOnDisconnected(object sender, DisconnectedEventArgs e)
	{
		if (_settings != null)
			_settings.PropertyChanged -= SettingsOnPropertyChanged;
		foreach (var channel in _videoChannels)
			channel.Dispose();
		_videoChannels.Clear();
		EthernetAdaptersStates?.Dispose();
		EthernetAdaptersStates = null;
		DiskStates?.Dispose();
		DiskStates = null;
		_usersManagement?.Dispose();
		_usersManagement = null;
		ServerState = ServerState.Disconnected;
		OnPropertyChanged(nameof(IsConnected));
		Disconnected?.Invoke();
	}

	public INetworkSettings CreateNetworkSettings() => new VideoServerNetworkSettings(_server);

	public Task SetCamerasNetworkAdaptersAsync(VideoServerNetworkAdapterSettings camerasFirstAdapter, VideoServerNetworkAdapterSettings camerasSecondAdapter, Action<string> trace, CancellationToken cancellationToken)
		=> CamerasNetworkAdaptersSettingsSetter.SetAsync(_server, camerasFirstAdapter, camerasSecondAdapter, trace, false, cancellationToken);

	public ICommonSettings CreateCommonSettings() => new VideoServerCommonSettings(_server);

	public VideoServerStatistic CreateStatistic() => new VideoServerStatistic(_server);

	public VideoServerNetworkStatistic CreateNetworkStatistic() => new VideoServerNetworkStatistic(_server.Settings);

	public ISecuritySettings CreateSecuritySettings() => new VideoServerSecuritySettings(_server);

	public IServerTimeSettings CreateTimeSettings() => new ServerTimeSettings(_server);

	public IStorageCommonSettings CreateStorageCommonSettings() => new StorageCommonSettings(_server);

	public LongTermStorageSettings CreateLongTermStorageConfig() => new LongTermStorageSettings(_server);

	/// <summary>
	/// Owned by the server until it disconnects.
	/// </summary>
	public IUsersManagement GetUsersManagement() => _usersManagement ??= new UsersManagement(_server);

	public ServerTimeZonesSettings GetTimeZonesSettings() => new ServerTimeZonesSettings(_server);

	/// <summary>
	/// Reports changes of the server's time zones made elsewhere, for the channels' recording modes that use them.
	/// </summary>
	public TelreRex.Settings.IPropertyWatcher CreateTimeZonesSettingsWatcher() => TimeZonesSettings.CreateWatcher(_server);

	public CamerasDiscoverySettings GetCamerasDiscoverySettings() => new CamerasDiscoverySettings(_server);

	public IOnvifCamerasDiscoveryService CreateOnvifCamerasDiscoveryService() => _server.CreateOnvifCamerasDiscoveryService();

	public void Restart() => _server.AdministrativeMethods.RestartServer();

	public void Reboot() => _server.AdministrativeMethods.RebootServer();

	public ICamerasNetworkInterfacesChecker CreateCamerasNetworkInterfacesChecker() => _server.CreateCamerasNetworkInterfacesChecker();

	public IFreeIpAddressesScanner CreateFreeIpAddressesScanner() => _server.CreateFreeIpAddressesScanner();

	public void SaveSystemConfiguration() => _server.AdministrativeMethods.SaveSystemConfiguration();

	public void SaveUserConfiguration() => _server.AdministrativeMethods.SaveUserConfiguration();

	public void LoadUserConfiguration() => _server.AdministrativeMethods.ReadUserConfiguration();

	public TelreRex.Services.IChangeCameraIpService CreateChangeCameraIpService(IOnvifCamerasDiscoveryService discoveryService, NetworkCredential networkCredential)
		=> _server.CreateChangeCameraIpService(discoveryService, networkCredential);

	public IDisposable CreateNetworkAdaptersWatcher(TelreRex.EthernetAdaptersStates.IReporter reporter)
		=> TelreRex.EthernetAdaptersStates.CreateWatcher(_server, reporter);

	public IHotSwapService GetHotSwapService() => new HotSwapService(_server);

	public ISnmpSettings CreateSNMPSettings() => new SnmpSettings(_server);

	public Task<ServerEventsSettings> CreateServerEventsSettingsAsync(AutomationEventsSettings.IReporter reporter, CancellationToken lifetimeToken)
		=> ServerEventsSettings.CreateAsync(_server, reporter, lifetimeToken);

	public VideoServerClientAdaptersNetworkSettingsObserver CreateVideoServerClientAdaptersNetworkSettingsObserver()
		=> new VideoServerClientAdaptersNetworkSettingsObserver(_server);

	public DiscoverySession CreateOnvifDiscoverySession(Action<string, Uri> onNextResponse) => new DiscoverySession(_server, onNextResponse);

	public TelreRex.Settings.ServerSettingsExport ExportConfiguration(string filePath, AutomationEventsSettings.IReporter automationReporter)
		=> new TelreRex.Settings.ServerSettingsExport(filePath, _server, automationReporter);

	public TelreRex.Settings.ServerSettingsImport ImportConfiguration(string filePath, TelreRex.Settings.ServerSettingsImport.IReporter reporter, AutomationEventsSettings.IReporter automationReporter)
		=> new TelreRex.Settings.ServerSettingsImport(filePath, _server, reporter, automationReporter);

	public ConnectedClientsObserver CreateConnectedClientsObserver(TimeSpan refreshPeriod, IDispatcherService dispatcherService, IEnterpriseControlService enterpriseService)
		=> new ConnectedClientsObserver(_server, refreshPeriod, dispatcherService, enterpriseService);

	public Task<IReadOnlyList<MacroDescriptor>> GetMacrosListAsync(CancellationToken cancellationToken)
		=> AutomationMacroSettings.GetMacrosListAsync(_server, cancellationToken);

	public void RemoveMacro(int macroId) => AutomationMacroSettings.RemoveMacro(_server, macroId);

	public Task<AutomationMacroSettings> GetMacroSettingsAsync(int macroId, CancellationToken cancellationToken)
		=> AutomationMacroSettings.CreateAsync(_server, macroId, cancellationToken);

	/// <summary>
	/// Writes a macro, new or changed, to the server and returns it as the server holds it then.
	/// </summary>
	public Task<AutomationMacroSettings> ApplyMacroSettingsAsync(AutomationMacroSettings settings, Action<string> trace, CancellationToken cancellationToken)
		=> _server.ApplySettingsAsync(settings, trace, false, cancellationToken);
}
