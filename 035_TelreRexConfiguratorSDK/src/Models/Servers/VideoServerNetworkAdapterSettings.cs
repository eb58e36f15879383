/*
 * Wraps one NetworkAdapterSettings object for editing. Each change to an editable property is
 * copied into the wrapped object, and then the owner's callback runs to refresh its change flags.
 * InitPropertiesFrom binds to a settings object and loads its values under a suppression counter,
 * so loading neither writes back nor triggers the callback. The static AreSettingsCorrect hands
 * the four wrapped objects to a shared checker.
 */
using System;
using System.Threading;
using Catel;
using Catel.Data;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class VideoServerNetworkAdapterSettings : NotifyObject
{
	private bool _isInstalled;
	private bool _isEnabled;
	private bool _isDhcpEnabled;
	private string _ip;
	private string _mask;
	private string _gateway;
	private NetworkAdapterSettings _settingsOriginal;
	private readonly Action _checkForUnsavedChanges;
	/// <summary>
	/// Stays above zero while values are being loaded, and OnPropertyChanged then only notifies. It
	/// is changed through the token from CreateIgnorePropertyChangedMonitor.
	/// </summary>
	private int _ignorePropertyChangedCounter;

	public bool IsInstalled
	{
		get => _isInstalled;
		private set => SetProperty(ref _isInstalled, value);
	}

	public bool IsEnabled
	{
		get => _isEnabled;
		set => SetProperty(ref _isEnabled, value);
	}

	public bool IsDHCPEnabled
	{
		get => _isDhcpEnabled;
		set => SetProperty(ref _isDhcpEnabled, value);
	}

	public string Ip
	{
		get => _ip;
		set => SetProperty(ref _ip, value);
	}

	public string Mask
	{
		get => _mask;
		set => SetProperty(ref _mask, value);
	}

	public bool IsGatewaySupported { get; }

	public string Gateway
	{
		get => _gateway;
		set => SetProperty(ref _gateway, value);
	}

	public bool IsDHCPSupported { get; }

	public bool NoNet { get; }
	public int Id { get; }

	public VideoServerNetworkAdapterSettings(NetworkAdapterSettings adapterSettings, bool isDhcpSupported,bool noNet, Action checkForUnsavedChanges)
	{
		Id = adapterSettings.Id;
		_checkForUnsavedChanges = checkForUnsavedChanges;
		IsDHCPSupported = isDhcpSupported;
		NoNet = noNet;
		IsGatewaySupported = adapterSettings.IsGatewaySupported;
		InitPropertiesFrom(adapterSettings);
	}
	
	protected override void OnPropertyChanged(string propertyName)
	{
		// Loading values is not an edit, so it must skip the write-back and the callback.
		if (_ignorePropertyChangedCounter > 0)
		{
			base.OnPropertyChanged(propertyName);
			return;
		}

		// IsInstalled is not listed because it can only be set inside this class and is never
		// copied back.
		switch (propertyName)
		{
			case nameof(IsEnabled):
				_settingsOriginal.IsEnabled = IsEnabled;
				_checkForUnsavedChanges();
				break;
			case nameof(IsDHCPEnabled):
				_settingsOriginal.IsDHCPEnabled = IsDHCPEnabled;
				_checkForUnsavedChanges();
				break;
			case nameof(Ip):
				_settingsOriginal.Ip = Ip;
				_checkForUnsavedChanges();
				break;
			case nameof(Mask):
				_settingsOriginal.Mask = Mask;
				_checkForUnsavedChanges();
				break;
			case nameof(Gateway):
				_settingsOriginal.Gateway = Gateway;
				_checkForUnsavedChanges();
				break;
		}

		base.OnPropertyChanged(propertyName);
	}
	
	private IDisposable CreateIgnorePropertyChangedMonitor()
	{
		// Increments the counter now and decrements it when the token is disposed, so nested
		// monitors stack: two open monitors give 2, and suppression lasts until both are disposed.
		return new DisposableToken<object>(this,
			token => Interlocked.Increment(ref _ignorePropertyChangedCounter),
			token =>  Interlocked.Decrement(ref _ignorePropertyChangedCounter)
		);
	}
	
	public void InitPropertiesFrom(NetworkAdapterSettings adapterSettings)
	{
		// Rebinding first means that later edits go to the new object.
		_settingsOriginal = adapterSettings;
		using (CreateIgnorePropertyChangedMonitor())
		{
			IsInstalled = adapterSettings.IsInstalled;
			IsEnabled = adapterSettings.IsEnabled;
			IsDHCPEnabled = adapterSettings.IsDHCPEnabled;
			Ip = adapterSettings.Ip;
			Mask = adapterSettings.Mask;
			Gateway = adapterSettings.Gateway;
		}
	}

	public static bool AreSettingsCorrect(VideoServerNetworkAdapterSettings primaryAdapter,
		VideoServerNetworkAdapterSettings camerasFirstAdapter, VideoServerNetworkAdapterSettings camerasSecondAdapter,
		VideoServerNetworkAdapterSettings clientsSecondAdapter,
		ICamerasNetworkInterfaceSettingsErrorsReporter reporter)
	{
		// Checks the wrapped objects themselves, which hold every edit made through the wrappers.
		return NetworkInterfacesSettingsChecker.AreAllAdaptersSettingsCorrect(primaryAdapter._settingsOriginal,
			camerasFirstAdapter._settingsOriginal, camerasSecondAdapter._settingsOriginal,
			clientsSecondAdapter._settingsOriginal,
			reporter);
	}

	/// <summary>
	/// Compares the wrapped settings with other, not this wrapper.
	/// </summary>
	public bool Equals(NetworkAdapterSettings other)
	{
		return _settingsOriginal.Equals(other);
	}
}
