using System.ComponentModel;

namespace TelreRex.Settings;

/// <summary>
/// The server's SNMP agent: whether it runs and where it sends its traps.
/// </summary>
public sealed class SNMPSettings : SettingsSnapshot<SNMPSettings>, IEquatable<SNMPSettings>
{
	public SNMPSettings(TelreRexServerSettings.SnmpProperties snmp)
	{
		IsExist = snmp.Exists;
		IsEnabled = snmp.IsEnabled;
		TrapIP = snmp.TrapIP ?? string.Empty;
		TrapPort = snmp.TrapPort;
	}

	private SNMPSettings()
	{
	}

	/// <summary>
	/// Whether the server has an SNMP agent at all.
	/// </summary>
	public bool IsExist { get; private init; }

	public bool IsEnabled { get; set; }

	public string TrapIP { get; set; }

	public uint TrapPort { get; set; }

	public SNMPSettings Clone() => new() { IsExist = IsExist, IsEnabled = IsEnabled, TrapIP = TrapIP, TrapPort = TrapPort };

	internal override Task<SNMPSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
	{
		var current = server.Settings.SNMP;
		var applied = Clone();
		if (applied.IsEnabled != current.IsEnabled)
			SetValue(server, "server.snmp.enabled", applied.IsEnabled);
		if (!AreStringSettingsEqual(applied.TrapIP, current.TrapIP))
			SetValue(server, "server.snmp.trapip", applied.TrapIP);
		if (applied.TrapPort != current.TrapPort)
			SetValue(server, "server.snmp.trapport", applied.TrapPort);
		return Task.FromResult(applied);
	}

	public bool Equals(SNMPSettings other)
		=> other != null && IsEnabled == other.IsEnabled && AreStringSettingsEqual(TrapIP, other.TrapIP) && TrapPort == other.TrapPort;

	public override bool Equals(object obj) => Equals(obj as SNMPSettings);

	public override int GetHashCode() => (int)TrapPort;

	public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);

	private sealed class Watcher : PropertyWatcherBase
	{
		private readonly TelreRexServerSettings.SnmpProperties _snmp;

		public Watcher(TelreRexServer server)
		{
			_snmp = server.Settings.SNMP;
			_snmp.PropertyChanged += InvokePropertyChanged;
		}

		public override void Dispose()
		{
			_snmp.PropertyChanged -= InvokePropertyChanged;
			base.Dispose();
		}
	}
}
