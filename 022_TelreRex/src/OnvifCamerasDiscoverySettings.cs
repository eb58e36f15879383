using System.ComponentModel;
using TelreRex.Settings;

namespace TelreRex;

/// <summary>
/// The login and password that the server tries on the ONVIF cameras it discovers.
/// </summary>
public sealed class OnvifCamerasDiscoverySettings : SettingsSnapshot<OnvifCamerasDiscoverySettings>, IEquatable<OnvifCamerasDiscoverySettings>
{
	public OnvifCamerasDiscoverySettings(TelreRexServer server)
	{
		Login = server.Settings.OnvifCamLogin ?? string.Empty;
		Password = server.Settings.OnvifCamPassword ?? string.Empty;
	}

	private OnvifCamerasDiscoverySettings()
	{
	}

	public string Login { get; set; }

	public string Password { get; set; }

	public OnvifCamerasDiscoverySettings Clone() => new() { Login = Login, Password = Password };

	internal override Task<OnvifCamerasDiscoverySettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
	{
		var applied = Clone();
		if (!AreStringSettingsEqual(applied.Login, server.Settings.OnvifCamLogin))
			SetValue(server, ServerDictionary.Server.OnvifCamLogin, applied.Login);
		if (!AreStringSettingsEqual(applied.Password, server.Settings.OnvifCamPassword))
			SetValue(server, ServerDictionary.Server.OnvifCamPassword, applied.Password);
		return Task.FromResult(applied);
	}

	public bool Equals(OnvifCamerasDiscoverySettings other)
		=> other != null && AreStringSettingsEqual(Login, other.Login) && AreStringSettingsEqual(Password, other.Password);

	public override bool Equals(object obj) => Equals(obj as OnvifCamerasDiscoverySettings);

	public override int GetHashCode() => (Login ?? string.Empty).GetHashCode();

	public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);

	/// <summary>
	/// Forwards changes of the two server settings.
	/// </summary>
	private sealed class Watcher : PropertyWatcherBase
	{
		private readonly TelreRexServerSettings _settings;

		public Watcher(TelreRexServer server)
		{
			_settings = server.Settings;
			_settings.PropertyChanged += SettingsOnPropertyChanged;
		}

		public override void Dispose()
		{
			_settings.PropertyChanged -= SettingsOnPropertyChanged;
			base.Dispose();
		}

		private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName is nameof(TelreRexServerSettings.OnvifCamLogin) or nameof(TelreRexServerSettings.OnvifCamPassword))
				InvokePropertyChanged(sender, args);
		}
	}
}
