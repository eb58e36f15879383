using System.ComponentModel;

namespace TelreRex.Settings;

/// <summary>
/// The server's network settings: its four adapters (eth0 for clients, eth1 and eth2 for cameras,
/// eth3 as the clients' second adapter), its control port and its proxy.
/// </summary>
public sealed class NetworkSettings : SettingsSnapshot<NetworkSettings>, IEquatable<NetworkSettings>
{
	/// <summary>
	/// The key suffix of each adapter's settings (ip, mask, dhcp, gateway) and its eth number.
	/// </summary>
	private static readonly (int Id, string Suffix)[] Adapters = { (0, ""), (1, "2"), (2, "3"), (3, "1") };

	private static readonly string[] WatchedProperties =
	{
		nameof(TelreRexServerSettings.IP), nameof(TelreRexServerSettings.IP2), nameof(TelreRexServerSettings.IP3), nameof(TelreRexServerSettings.IP4),
		nameof(TelreRexServerSettings.Mask), nameof(TelreRexServerSettings.Mask2), nameof(TelreRexServerSettings.Mask3), nameof(TelreRexServerSettings.Mask4),
		nameof(TelreRexServerSettings.DHCP), nameof(TelreRexServerSettings.DHCP2), nameof(TelreRexServerSettings.DHCP3), nameof(TelreRexServerSettings.DHCP4),
		nameof(TelreRexServerSettings.Gateway), nameof(TelreRexServerSettings.Gateway2), nameof(TelreRexServerSettings.Gateway3), nameof(TelreRexServerSettings.Gateway4),
		nameof(TelreRexServerSettings.HasNetworkAdapter), nameof(TelreRexServerSettings.HasNetworkAdapter2), nameof(TelreRexServerSettings.HasNetworkAdapter3),
		nameof(TelreRexServerSettings.HasNetworkAdapter4), nameof(TelreRexServerSettings.Port), nameof(TelreRexServerSettings.ProxyHost),
		nameof(TelreRexServerSettings.ProxyPort), nameof(TelreRexServerSettings.ProxyUsername), nameof(TelreRexServerSettings.ProxyPassword),
	};

	public NetworkSettings(TelreRexServerSettings settings, DominationVersion version)
	{
		var secondaryGateways = TelreRexServerFeatures.IsGatewaysOnSecondaryAdaptersSupported(version);
		PrimaryAdapter = new NetworkAdapterSettings(0, !string.IsNullOrEmpty(settings.Mac0), settings.Mac0, settings.HasNetworkAdapter,
			settings.IP, settings.Mask, settings.DHCP, true, settings.Gateway);
		CamerasFirstAdapter = new NetworkAdapterSettings(1, !string.IsNullOrEmpty(settings.Mac1), settings.Mac1, settings.HasNetworkAdapter2,
			settings.IP2, settings.Mask2, settings.DHCP2, secondaryGateways, settings.Gateway2);
		CamerasSecondAdapter = new NetworkAdapterSettings(2, !string.IsNullOrEmpty(settings.Mac2), settings.Mac2, settings.HasNetworkAdapter3,
			settings.IP3, settings.Mask3, settings.DHCP3, secondaryGateways, settings.Gateway3);
		ClientsSecondAdapter = new NetworkAdapterSettings(3, !string.IsNullOrEmpty(settings.Mac3), settings.Mac3, settings.HasNetworkAdapter4,
			settings.IP4, settings.Mask4, settings.DHCP4, secondaryGateways, settings.Gateway4);
		Port = (uint)settings.Port;
		ProxyHost = settings.ProxyHost ?? string.Empty;
		ProxyPort = (uint)settings.ProxyPort;
		ProxyUsername = settings.ProxyUsername ?? string.Empty;
		ProxyPassword = settings.ProxyPassword ?? string.Empty;
	}

	private NetworkSettings()
	{
	}

	public NetworkAdapterSettings PrimaryAdapter { get; private set; }

	public NetworkAdapterSettings CamerasFirstAdapter { get; private set; }

	public NetworkAdapterSettings CamerasSecondAdapter { get; private set; }

	public NetworkAdapterSettings ClientsSecondAdapter { get; private set; }

	public uint Port { get; set; }

	public string ProxyHost { get; set; }

	public uint ProxyPort { get; set; }

	public string ProxyUsername { get; set; }

	public string ProxyPassword { get; set; }

	private IEnumerable<NetworkAdapterSettings> AllAdapters => new[] { PrimaryAdapter, CamerasFirstAdapter, CamerasSecondAdapter, ClientsSecondAdapter };

	public NetworkSettings Clone()
		=> new()
		{
			PrimaryAdapter = PrimaryAdapter.Clone(),
			CamerasFirstAdapter = CamerasFirstAdapter.Clone(),
			CamerasSecondAdapter = CamerasSecondAdapter.Clone(),
			ClientsSecondAdapter = ClientsSecondAdapter.Clone(),
			Port = Port,
			ProxyHost = ProxyHost,
			ProxyPort = ProxyPort,
			ProxyUsername = ProxyUsername,
			ProxyPassword = ProxyPassword,
		};

	/// <summary>
	/// Writes the adapters and values that differ from the server's; an adapter's new address takes
	/// effect when the server restarts it (server.ethN), which SuppressReconnection leaves out.
	/// </summary>
	internal override Task<NetworkSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
	{
		var current = new NetworkSettings(server.Settings, server.Version);
		var applied = Clone();
		var changedAdapters = new List<int>();
		foreach (var (adapter, old) in applied.AllAdapters.Zip(current.AllAdapters))
		{
			if (!adapter.IsInstalled || adapter.Equals(old))
				continue;
			var suffix = Adapters[adapter.Id].Suffix;
			SetValue(server, "server.dhcp" + suffix, adapter.IsDHCPEnabled);
			if (!adapter.IsDHCPEnabled)
			{
				SetValue(server, "server.ip" + suffix, adapter.Ip);
				SetValue(server, "server.mask" + suffix, adapter.Mask);
				if (adapter.IsGatewaySupported)
					SetValue(server, "server.gateway" + suffix, adapter.Gateway);
			}

			if (adapter.IsEnabled != old.IsEnabled)
				SetValueExactly(server, $"server.eth{adapter.Id}", adapter.IsEnabled);
			else
				changedAdapters.Add(adapter.Id);
		}

		if (applied.Port != current.Port)
			SetValue(server, "server.port", applied.Port);
		if (!AreStringSettingsEqual(applied.ProxyHost, current.ProxyHost))
			SetValue(server, "server.proxy_ip", applied.ProxyHost);
		if (applied.ProxyPort != current.ProxyPort)
			SetValue(server, "server.proxy_port", applied.ProxyPort);
		if (!AreStringSettingsEqual(applied.ProxyUsername, current.ProxyUsername))
			SetValue(server, "server.proxy_username", applied.ProxyUsername);
		if (!AreStringSettingsEqual(applied.ProxyPassword, current.ProxyPassword))
			SetValue(server, "server.proxy_password", applied.ProxyPassword);

		if (!SuppressReconnection)
		{
			foreach (var id in changedAdapters)
				SetValueExactly(server, $"server.eth{id}", false);
		}

		return Task.FromResult(applied);
	}

	public bool Equals(NetworkSettings other)
		=> other != null && PrimaryAdapter.Equals(other.PrimaryAdapter) && CamerasFirstAdapter.Equals(other.CamerasFirstAdapter)
		   && CamerasSecondAdapter.Equals(other.CamerasSecondAdapter) && ClientsSecondAdapter.Equals(other.ClientsSecondAdapter)
		   && Port == other.Port && AreStringSettingsEqual(ProxyHost, other.ProxyHost) && ProxyPort == other.ProxyPort
		   && AreStringSettingsEqual(ProxyUsername, other.ProxyUsername) && AreStringSettingsEqual(ProxyPassword, other.ProxyPassword);

	public override bool Equals(object obj) => Equals(obj as NetworkSettings);

	public override int GetHashCode() => (int)Port;

	public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);

	private sealed class Watcher : PropertyWatcherBase
	{
		private readonly TelreRexServer _server;

		public Watcher(TelreRexServer server)
		{
			_server = server;
			server.Settings.PropertyChanged += SettingsOnPropertyChanged;
		}

		private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (Array.IndexOf(WatchedProperties, args.PropertyName) >= 0)
				InvokePropertyChanged(sender, args);
		}

		public override void Dispose()
		{
			_server.Settings.PropertyChanged -= SettingsOnPropertyChanged;
			base.Dispose();
		}
	}
}
