/*
 * Holds an editable copy of a server's network and integration settings and tracks how it differs
 * from what was loaded and from what the server now reports. The constructor clones each settings
 * object into an original and an actual copy. The adapter and integration wrappers edit parts of
 * the actual copies and call CheckForUnsavedChanges after each edit. Two server watchers call
 * CheckForExternalChanges, which compares the originals with fresh server reads. SaveAsync sends
 * the actual copies, takes the returned settings as the new baseline and reloads the wrappers from
 * them. Dispose detaches the handlers and stops the statistics.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class VideoServerNetworkSettings : NotifyObject, INetworkSettings, IDisposable
{
	private bool _isRestartRequired;
	private bool _hasUnsavedChanges;
	private bool _hasExternalChanges;
	private uint _port;
	private bool _isProxyEnabled;
	private string _proxyLogin;
	private string _proxyPassword;
	private readonly IPropertyWatcher _watcher;
	private readonly IPropertyWatcher _integrationSettingsWatcher;
	/// <summary>
	/// This is the baseline last read from or saved to the server; the matching actual field is the
	/// working copy that edits change.
	/// </summary>
	private NetworkSettings _settingsOriginal;
	private NetworkSettings _settingsActual;
	private IntegrationSettings _integrationSettingsOriginal;
	private IntegrationSettings _integrationSettingsActual;
	private TelreRexServer Server { get; }
	/// <summary>
	/// Nonzero while InitPropertiesFrom reloads values. It silences this class's own write-back;
	/// the network adapter wrappers keep counters of their own.
	/// </summary>
	private int _ignorePropertyChangedCounter;

	public bool IsRestartRequired
	{
		get => _isRestartRequired;
		private set => SetProperty(ref _isRestartRequired, value);
	}
	
	public bool NoNet { get; }
	public VideoServerNetworkAdapterSettings PrimaryAdapter { get; }
	public VideoServerNetworkAdapterSettings CameraFirstAdapter { get; }
	public VideoServerNetworkAdapterSettings CameraSecondAdapter { get; }
	public VideoServerNetworkAdapterSettings ClientsSecondAdapter { get; }
	public VideoServerIntegrationAdapterSettings PrimaryIntegrationAdapter { get; }
	public VideoServerIntegrationAdapterSettings ClientsSecondIntegrationAdapter { get; }
	public VideoServerIntegrationCommonSettings IntegrationCommonSettings { get; }

	public bool IsProxyEnabled
	{
		get => _isProxyEnabled;
		set => SetProperty(ref _isProxyEnabled, value);
	}

	public HostSettings Proxy { get; }

	public uint Port
	{
		get => _port;
		set => SetProperty(ref _port, value);
	}

	public VideoServerNetworkStatistic Statistic { get; }

	public string ProxyLogin
	{
		get => _proxyLogin;
		set => SetProperty(ref _proxyLogin, value);
	}

	public string ProxyPassword
	{
		get => _proxyPassword;
		set => SetProperty(ref _proxyPassword, value);
	}

	public bool HasUnsavedChanges
	{
		get => _hasUnsavedChanges;
		private set => SetProperty(ref _hasUnsavedChanges, value);
	}

	public bool HasExternalChanges
	{
		get => _hasExternalChanges;
		private set => SetProperty(ref _hasExternalChanges, value);
	}

	public VideoServerNetworkSettings(TelreRexServer server)
	{
		Server = server ?? throw new ArgumentNullException(nameof(server));
		_settingsOriginal = server.GetNetworkSettings();
		// Each clone keeps later edits to the actual copy away from the original, so comparing the
		// two reveals unsaved changes.
		_settingsActual = _settingsOriginal.Clone();
		_integrationSettingsOriginal = server.GetIntegrationSettings();
		_integrationSettingsActual = _integrationSettingsOriginal.Clone();
		NoNet = Server.Settings.NoNet;

		bool isDhcpSupported = TelreRexServerFeatures.IsDHCPSupported(server.Version);
		// Each wrapper gets a sub-object of the actual copy, so its edits land there directly.
		PrimaryAdapter = new VideoServerNetworkAdapterSettings(_settingsActual.PrimaryAdapter, isDhcpSupported, NoNet, CheckForUnsavedChanges);
		CameraFirstAdapter = new VideoServerNetworkAdapterSettings(_settingsActual.CamerasFirstAdapter,
			isDhcpSupported, NoNet, CheckForUnsavedChanges);
		CameraSecondAdapter = new VideoServerNetworkAdapterSettings(_settingsActual.CamerasSecondAdapter,
			isDhcpSupported, NoNet, CheckForUnsavedChanges);
		ClientsSecondAdapter = new VideoServerNetworkAdapterSettings(_settingsActual.ClientsSecondAdapter,
			isDhcpSupported, NoNet, CheckForUnsavedChanges);

		bool isIntegrationSettingsSupported = server.Settings.ApiFeatures.HasFlag(DominationApiFeatures.IntegrationApi);
		// Both flags need the integration API feature; NAT settings, which gate the IVI user name,
		// also need a server version that supports them.
		bool isNatSettingsSupported = TelreRexServerFeatures.IsNATSettingsSupported(server.Version) &&
		                              server.Settings.ApiFeatures.HasFlag(DominationApiFeatures.IntegrationApi);
		
		PrimaryIntegrationAdapter =
			new VideoServerIntegrationAdapterSettings(_integrationSettingsActual.PrimaryAdapter,
				isIntegrationSettingsSupported, CheckForUnsavedChanges);
		ClientsSecondIntegrationAdapter =
			new VideoServerIntegrationAdapterSettings(_integrationSettingsActual.ClientsSecondAdapter,
				isIntegrationSettingsSupported, CheckForUnsavedChanges);

		// When there is no user list, the logins fall back to an empty list.
		var users = Server?.Security.Users?.Select(x => x.Login).ToList() ?? new();
		IntegrationCommonSettings = new VideoServerIntegrationCommonSettings(_integrationSettingsActual,
			isNatSettingsSupported, CheckForUnsavedChanges, users);
		
		// Port and IsProxyEnabled are set through their fields, which raises no change
		// notification during construction.
		_port = _settingsActual.Port;
		Proxy = new HostSettings(_settingsActual.ProxyHost, _settingsActual.ProxyPort);
		Proxy.PropertyChanged += ProxyOnPropertyChanged;
		_isProxyEnabled = !string.IsNullOrWhiteSpace(_settingsActual.ProxyHost);
		// These setters go through OnPropertyChanged, so UpdateActualProxy may run and rewrite the
		// proxy fields of the actual copy from the values set so far.
		ProxyLogin = _settingsActual.ProxyUsername;
		ProxyPassword = _settingsActual.ProxyPassword;
		Statistic = new VideoServerNetworkStatistic(server.Settings);
		Statistic.StartReceiving();

		// The watchers are attached last, after the originals they compare against exist.
		_watcher = NetworkSettings.CreateWatcher(server);
		_watcher.PropertyChanged += WatcherOnPropertyChanged;
		_integrationSettingsWatcher = IntegrationSettings.CreateWatcher(server);
		_integrationSettingsWatcher.PropertyChanged += IntegrationSettingsWatcherOnPropertyChanged;
	}

	private IDisposable CreateIgnorePropertyChangedMonitor()
	{
		return new DisposableToken<object>(this,
			token => Interlocked.Increment(ref _ignorePropertyChangedCounter),
			token =>  Interlocked.Decrement(ref _ignorePropertyChangedCounter)
		);
	}

	private void InitPropertiesFrom(NetworkSettings settings)
	{
		using (CreateIgnorePropertyChangedMonitor())
		{
			PrimaryAdapter.InitPropertiesFrom(settings.PrimaryAdapter);
			CameraFirstAdapter.InitPropertiesFrom(settings.CamerasFirstAdapter);
			CameraSecondAdapter.InitPropertiesFrom(settings.CamerasSecondAdapter);
			ClientsSecondAdapter.InitPropertiesFrom(settings.ClientsSecondAdapter);
			// Reads _settingsActual, not the argument; the shown caller passes _settingsActual, so
			// both agree.
			Port = _settingsActual.Port;

			// Proxy changes reach UpdateActualProxy through Proxy's own event, and that method
			// returns early while the counter is nonzero. IsProxyEnabled is not reloaded.
			Proxy.Ip = settings.ProxyHost;
			Proxy.Port = settings.ProxyPort;
			ProxyLogin = settings.ProxyUsername;
			ProxyPassword = settings.ProxyPassword;
		}
	}

	private void InitPropertiesFrom(IntegrationSettings settings)
	{
		using (CreateIgnorePropertyChangedMonitor())
		{
			PrimaryIntegrationAdapter.InitPropertiesFrom(settings.PrimaryAdapter);
			ClientsSecondIntegrationAdapter.InitPropertiesFrom(settings.ClientsSecondAdapter);
			IntegrationCommonSettings.InitPropertiesFrom(settings);
		}
	}

	public void Dispose()
	{
		Proxy.PropertyChanged -= ProxyOnPropertyChanged;
		_watcher.PropertyChanged -= WatcherOnPropertyChanged;
		_watcher.Dispose();
		_integrationSettingsWatcher.PropertyChanged -= IntegrationSettingsWatcherOnPropertyChanged;
		_integrationSettingsWatcher.Dispose();
		Statistic.Dispose();
	}

	public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
	{
		// Network settings are applied first; if this throws, the baselines, flags and wrappers
		// stay as they were.
		var newSettings = await Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);
		_settingsActual = newSettings;
		_settingsOriginal = _settingsActual.Clone();

		// Integration settings are sent only when the server supports the integration API;
		// otherwise their copies stay unchanged.
		if (PrimaryIntegrationAdapter.IsIntegrationSettingsSupported)
		{
			var newIntegrationSettings = await Server.ApplySettingsAsync(_integrationSettingsActual, trace, suppressReconnection, cancellationToken)
				.ConfigureAwait(false);
			_integrationSettingsActual = newIntegrationSettings;
			_integrationSettingsOriginal = _integrationSettingsActual.Clone();
		}

		HasUnsavedChanges = HasExternalChanges = false;
		// The apply calls return new objects, so the wrappers are reinitialized from them. The
		// network and common integration wrappers rebind to the new objects; without this, their
		// edits would go to the replaced copies.
		InitPropertiesFrom(_settingsActual);
		InitPropertiesFrom(_integrationSettingsActual);
	}

	private void ProxyOnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		UpdateActualProxy();
	}

	private void IntegrationSettingsWatcherOnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		CheckForExternalChanges();
	}
	
	private void WatcherOnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		CheckForExternalChanges();
	}

	private void CheckForExternalChanges()
	{
		var networkSettings = Server.GetNetworkSettings();
		var integrationSettings = Server.GetIntegrationSettings();
		// True when either server read differs from its baseline; a matching read sets it back to
		// false.
		HasExternalChanges = !_settingsOriginal.Equals(networkSettings) ||
		                     !_integrationSettingsOriginal.Equals(integrationSettings);
	}
	
	private void CheckForUnsavedChanges()
	{
		HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual) ||
		                    !_integrationSettingsOriginal.Equals(_integrationSettingsActual);

		// Example: on a version without DHCP support, changing the primary adapter's IP gives
		// true, while changing only a camera adapter's mask gives true only if that version needs
		// a restart for camera adapter changes. With DHCP support it is always false.
		IsRestartRequired = !TelreRexServerFeatures.IsDHCPSupported(Server.Version) &&
		                    (HasClientsAdapterChanges() ||
		                     (HasCamerasAdapterChanged() &&
		                      TelreRexServerFeatures.IsRestartRequiredInCaseCamerasAdaptersChanging(Server.Version)));
	}

	/// <summary>
	/// Only IP and mask count; the gateway, enabled and DHCP flags never make this true.
	/// </summary>
	private bool HasCamerasAdapterChanged()
	{
		var originalCamerasFirstAdapter = _settingsOriginal.CamerasFirstAdapter;
		var originalCamerasSecondAdapter = _settingsOriginal.CamerasSecondAdapter;
		var camerasFirstAdapter = _settingsActual.CamerasFirstAdapter;
		var camerasSecondAdapter = _settingsActual.CamerasSecondAdapter;
		return !originalCamerasFirstAdapter.Ip.Equals(camerasFirstAdapter.Ip) ||
		       !originalCamerasFirstAdapter.Mask.Equals(camerasFirstAdapter.Mask) ||
		       !originalCamerasSecondAdapter.Ip.Equals(camerasSecondAdapter.Ip) ||
		       !originalCamerasSecondAdapter.Mask.Equals(camerasSecondAdapter.Mask);
	}

	/// <summary>
	/// Besides the IP and mask of both client-facing adapters, a port change also counts.
	/// </summary>
	private bool HasClientsAdapterChanges()
	{
		var originalPrimaryAdapter = _settingsOriginal.PrimaryAdapter;
		var originalClientSecondAdapter = _settingsOriginal.ClientsSecondAdapter;
		var primaryAdapter = _settingsActual.PrimaryAdapter;
		var clientSecondAdapter = _settingsActual.ClientsSecondAdapter;
		return !originalPrimaryAdapter.Ip.Equals(primaryAdapter.Ip) ||
		       !originalPrimaryAdapter.Mask.Equals(primaryAdapter.Mask) ||
		       _settingsOriginal.Port != _settingsActual.Port ||
		       !originalClientSecondAdapter.Ip.Equals(clientSecondAdapter.Ip) ||
		       !originalClientSecondAdapter.Mask.Equals(clientSecondAdapter.Mask);
	}

	protected override void OnPropertyChanged(string propertyName)
	{
		if (_ignorePropertyChangedCounter > 0)
		{
			base.OnPropertyChanged(propertyName);
			return;
		}

		switch (propertyName)
		{
			// Only Port and proxy edits need handling here; adapter and integration edits arrive
			// through the wrappers' callbacks.
			case nameof(Port):
				_settingsActual.Port = Port;
				CheckForUnsavedChanges();
				break;
			case nameof(IsProxyEnabled):
			case nameof(ProxyLogin):
			case nameof(ProxyPassword):
				UpdateActualProxy();
				break;
		}

		base.OnPropertyChanged(propertyName);
	}

	private void UpdateActualProxy()
	{
		// This covers both the Proxy event and this class's own properties while values are being
		// reloaded.
		if (_ignorePropertyChangedCounter > 0)
		{
			return;
		}

		// Disabling the proxy clears the actual copy's host and credentials and sets its port to
		// 0, but keeps the entered values, so enabling it again restores them. A missing
		// Proxy.Port also gives 0.
		_settingsActual.ProxyHost = IsProxyEnabled ? Proxy.Ip : string.Empty;
		_settingsActual.ProxyPort = IsProxyEnabled && Proxy.Port.HasValue ? Proxy.Port.Value : 0;
		_settingsActual.ProxyUsername = IsProxyEnabled && ProxyLogin != null ? ProxyLogin : string.Empty;
		_settingsActual.ProxyPassword = IsProxyEnabled && ProxyPassword != null ? ProxyPassword : string.Empty;
		CheckForUnsavedChanges();
	}
}
