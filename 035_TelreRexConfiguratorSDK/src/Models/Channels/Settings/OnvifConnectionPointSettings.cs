using System.ComponentModel;
using TelreRex.Settings.Onvif;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

/// <summary>
/// Editable view over one channel's camera address and login, kept against a baseline like the
/// other channel settings; one channel always agrees with itself, so every AreXTheSame is true.
/// </summary>
public class OnvifConnectionPointSettings : NotifyObject, IOnvifConnectionPointSettings
{
	private readonly TelreRexChannel _channel;
	private readonly TelreRex.Settings.IPropertyWatcher _watcher;
	private OnvifConnectionSettings _settingsOriginal;
	private OnvifConnectionSettings _settingsActual;
	private int _ignorePropertyChangedCounter;
	private string _ip;
	private int? _port;
	private int? _portOnvif;
	private string _login;
	private string _password;
	private bool _hasUnsavedChanges;
	private bool _hasExternalChanges;

	public OnvifConnectionPointSettings(TelreRexChannel channel)
	{
		_channel = channel ?? throw new ArgumentNullException(nameof(channel));
		_settingsOriginal = new OnvifConnectionSettings(channel);
		_settingsActual = _settingsOriginal.Clone();
		InitPropertiesFrom(_settingsActual);
		_watcher = OnvifConnectionSettings.CreateWatcher(channel);
		_watcher.PropertyChanged += WatcherOnPropertyChanged;
	}

	public string IP
	{
		get => _ip;
		set => SetProperty(ref _ip, value);
	}

	public int? Port
	{
		get => _port;
		set => SetProperty(ref _port, value);
	}

	public int? PortOnvif
	{
		get => _portOnvif;
		set => SetProperty(ref _portOnvif, value);
	}

	public string Login
	{
		get => _login;
		set => SetProperty(ref _login, value);
	}

	public string Password
	{
		get => _password;
		set => SetProperty(ref _password, value);
	}

	public bool AreIPsTheSame => true;
	public bool ArePortsTheSame => true;
	public bool ArePortsOnvifTheSame => true;
	public bool AreLoginsTheSame => true;
	public bool ArePasswordsTheSame => true;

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

	public OnvifConnectionPointInfo GetCurrentFor(TelreRexChannel videoChannel)
		=> new OnvifConnectionPointInfo(IP, PortOnvif ?? 80, Login, Password);

	/// <summary>
	/// Asks the server for the camera password, which the channel may not have been sent, and shows
	/// it as the saved value.
	/// </summary>
	public async Task RefreshChannelPasswordAsync(CancellationToken cancellationToken)
	{
		var password = await TelreRexChannelExtensions.GetChannelPasswordAsync(_channel, cancellationToken).ConfigureAwait(false);
		_settingsOriginal.Password = password;
		using (CreateIgnorePropertyChangedMonitor())
		{
			Password = _settingsActual.Password = password;
		}
		CheckForUnsavedChanges();
	}

	public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
	{
		_settingsActual = await _channel.Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);
		_settingsOriginal = _settingsActual.Clone();
		HasUnsavedChanges = HasExternalChanges = false;
		InitPropertiesFrom(_settingsActual);
	}

	public void Dispose()
	{
		_watcher.PropertyChanged -= WatcherOnPropertyChanged;
		_watcher.Dispose();
	}

	protected override void OnPropertyChanged(string propertyName)
	{
		if (_ignorePropertyChangedCounter == 0)
		{
			switch (propertyName)
			{
				case nameof(IP): _settingsActual.IP = IP; CheckForUnsavedChanges(); break;
				case nameof(Port): _settingsActual.Port = Port ?? 0; CheckForUnsavedChanges(); break;
				case nameof(PortOnvif): _settingsActual.PortOnvif = PortOnvif ?? 0; CheckForUnsavedChanges(); break;
				case nameof(Login): _settingsActual.Login = Login; CheckForUnsavedChanges(); break;
				case nameof(Password): _settingsActual.Password = Password; CheckForUnsavedChanges(); break;
			}
		}
		base.OnPropertyChanged(propertyName);
	}

	private IDisposable CreateIgnorePropertyChangedMonitor() => new Catel.DisposableToken(this,
		_ => Interlocked.Increment(ref _ignorePropertyChangedCounter),
		_ => Interlocked.Decrement(ref _ignorePropertyChangedCounter));

	private void InitPropertiesFrom(OnvifConnectionSettings settings)
	{
		using (CreateIgnorePropertyChangedMonitor())
		{
			IP = settings.IP;
			Port = settings.Port;
			PortOnvif = settings.PortOnvif;
			Login = settings.Login;
			Password = settings.Password;
		}
	}

	private void WatcherOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		=> HasExternalChanges = !_settingsOriginal.Equals(new OnvifConnectionSettings(_channel));

	private void CheckForUnsavedChanges() => HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
}
