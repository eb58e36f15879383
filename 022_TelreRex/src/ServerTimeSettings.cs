using System.ComponentModel;
using TelreRex.Settings;

namespace TelreRex;

/// <summary>
/// The server's clock settings: its offset from the time it keeps, its time zone offset and its
/// NTP server.
/// </summary>
public sealed class ServerTimeSettings : SettingsSnapshot<ServerTimeSettings>, IEquatable<ServerTimeSettings>
{
	public ServerTimeSettings(TelreRexServerSettings settings)
	{
		TimeOffset = settings.TimeOffset;
		TimezoneOffset = TimeSpan.FromSeconds(settings.NTP.TimezoneOffset);
		NtpServerAddress = settings.NTP.ServerAddress ?? string.Empty;
	}

	private ServerTimeSettings()
	{
	}

	public TimeSpan TimeOffset { get; set; }

	public TimeSpan TimezoneOffset { get; set; }

	public string NtpServerAddress { get; set; }

	public ServerTimeSettings Clone()
		=> new() { TimeOffset = TimeOffset, TimezoneOffset = TimezoneOffset, NtpServerAddress = NtpServerAddress };

	internal override Task<ServerTimeSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
	{
		var current = new ServerTimeSettings(server.Settings);
		var applied = Clone();
		if (applied.TimeOffset != current.TimeOffset)
			SetValue(server, "server.timeoffset", applied.TimeOffset);
		if (applied.TimezoneOffset != current.TimezoneOffset)
			SetValue(server, "server.ntp.ntptzoffset", applied.TimezoneOffset);
		if (!AreStringSettingsEqual(applied.NtpServerAddress, current.NtpServerAddress))
			SetValue(server, "server.ntp.ntpserverip", applied.NtpServerAddress);
		return Task.FromResult(applied);
	}

	public bool Equals(ServerTimeSettings other)
		=> other != null && TimeOffset == other.TimeOffset && TimezoneOffset == other.TimezoneOffset
		   && AreStringSettingsEqual(NtpServerAddress, other.NtpServerAddress);

	public override bool Equals(object obj) => Equals(obj as ServerTimeSettings);

	public override int GetHashCode() => TimeOffset.GetHashCode();

	public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);

	/// <summary>
	/// Reports changes of the offset and of the NTP settings.
	/// </summary>
	private sealed class Watcher : PropertyWatcherBase
	{
		private readonly TelreRexServer _server;

		public Watcher(TelreRexServer server)
		{
			_server = server;
			server.Settings.PropertyChanged += SettingsOnPropertyChanged;
			server.Settings.NTP.PropertyChanged += InvokePropertyChanged;
		}

		private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(TelreRexServerSettings.TimeOffset))
				InvokePropertyChanged(sender, args);
		}

		public override void Dispose()
		{
			_server.Settings.PropertyChanged -= SettingsOnPropertyChanged;
			_server.Settings.NTP.PropertyChanged -= InvokePropertyChanged;
			base.Dispose();
		}
	}
}
