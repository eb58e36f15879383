using System.ComponentModel;

namespace TelreRex.Settings;

/// <summary>
/// The authentication (uplink) server that the video server connects to; an empty address turns it
/// off.
/// </summary>
public sealed class AuthServerSettings : SettingsSnapshot<AuthServerSettings>, IEquatable<AuthServerSettings>
{
	public AuthServerSettings(TelreRexServerSettings.AuthServerProperties authServer, DominationVersion version)
	{
		IsEnabled = authServer.IsEnabled;
		Address = authServer.Address ?? string.Empty;
		Port = authServer.Port;
	}

	private AuthServerSettings()
	{
	}

	/// <summary>
	/// Turning it off writes an empty address; the address typed stays here.
	/// </summary>
	public bool IsEnabled { get; set; }

	public string Address { get; set; }

	public uint Port { get; set; }

	public AuthServerSettings Clone() => new() { IsEnabled = IsEnabled, Address = Address, Port = Port };

	internal override Task<AuthServerSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
	{
		var current = server.Settings.AuthServer;
		var applied = Clone();
		var address = applied.IsEnabled ? applied.Address : string.Empty;
		if (!AreStringSettingsEqual(address, current.Address))
			SetValue(server, "server.uplink.ip", address);
		if (applied.Port != current.Port)
			SetValue(server, "server.uplink.port", applied.Port);
		return Task.FromResult(applied);
	}

	public bool Equals(AuthServerSettings other)
		=> other != null && IsEnabled == other.IsEnabled && AreStringSettingsEqual(Address, other.Address) && Port == other.Port;

	public override bool Equals(object obj) => Equals(obj as AuthServerSettings);

	public override int GetHashCode() => (int)Port;

	public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);

	private sealed class Watcher : PropertyWatcherBase
	{
		private readonly TelreRexServerSettings.AuthServerProperties _authServer;

		public Watcher(TelreRexServer server)
		{
			_authServer = server.Settings.AuthServer;
			_authServer.PropertyChanged += InvokePropertyChanged;
		}

		public override void Dispose()
		{
			_authServer.PropertyChanged -= InvokePropertyChanged;
			base.Dispose();
		}
	}
}
