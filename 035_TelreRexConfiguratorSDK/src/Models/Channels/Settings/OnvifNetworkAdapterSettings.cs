/*
 * Loads a camera's network configuration through OnvifCameraConfigurator, exposes it as editable
 * properties and writes a manual address back. CreateAsync builds the endpoint URI and
 * credentials, fetches the configuration and hands it to the constructor. The constructor keeps it
 * as the original and copies it into the properties through InitFrom. Changes to the DHCP flag,
 * the manual address or mask, or any cloned protocol recompute HasUnsavedChanges against that
 * original. SetManualSettingsAsync sends the manual values, replaces the original with the
 * camera's reply and re-initializes. Dispose detaches the protocol handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using static TelreRex.Configurator.SDK.Localization;
using TelreRex.Settings.Onvif;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public class OnvifNetworkAdapterSettings
	: NotifyObject
		, IDisposable
{
	public bool IsDHCPEnabledOriginal => _settingsOriginal.IsDHCPEnabled;

	private bool _isDhcpEnabled;
	public bool IsDHCPEnabled
	{
		get => _isDhcpEnabled;
		set => SetProperty(ref _isDhcpEnabled, value);
	}

	private string? _fromDhcpAddress;
	public string? FromDHCPAddress
	{
		get => _fromDhcpAddress;
		private set => SetProperty(ref _fromDhcpAddress, value);
	}

	private string? _fromDhcpMask;
	public string? FromDHCPMask
	{
		get => _fromDhcpMask;
		private set => SetProperty(ref _fromDhcpMask, value);
	}

	private string? _manualAddress;
	public string? ManualAddress
	{
		get => _manualAddress;
		set => SetProperty(ref _manualAddress, value);
	}

	private string? _manualAddressOriginal;

	private string? _manualMask;
	public string? ManualMask
	{
		get => _manualMask;
		set => SetProperty(ref _manualMask, value);
	}

	private string? _manualMaskOriginal;

	private OnvifNetworkProtocolSettingsOnCamera[]? _protocols;
	public OnvifNetworkProtocolSettingsOnCamera[]? Protocols
	{
		get => _protocols;
		private set => SetProperty(ref _protocols, value);
	}

	private bool _hasUnsavedChanges;
	public bool HasUnsavedChanges
	{
		get => _hasUnsavedChanges;
		private set => SetProperty(ref _hasUnsavedChanges, value);
	}

	private TelreRexChannel Channel
	{
		get;
	}

	private Uri Uri
	{
		get;
	}

	private NetworkCredential Account
	{
		get;
	}

	private OnvifNetworkAdapterSettings(
		TelreRexChannel channel,
		Uri uri,
		NetworkCredential account,
		OnvifNetworkConfigOnCamera settings)
	{
		Channel = channel;
		Uri = uri;
		Account = account;

		_settingsOriginal = settings;

		InitFrom(settings);
	}

	private OnvifNetworkConfigOnCamera _settingsOriginal;
	/// <summary>
	/// Stays false during the first InitFrom, so setters called while copying the values do not run
	/// the unsaved-changes check before the originals are filled in.
	/// </summary>
	private bool _inited;

	private void InitFrom(OnvifNetworkConfigOnCamera settings)
	{
		IsDHCPEnabled = settings.IsDHCPEnabled;

		// When the configuration has no DHCP address, the previous FromDHCP values are kept rather
		// than cleared.
		if(settings.FromDHCPAddress != null)
		{
			FromDHCPAddress = settings.FromDHCPAddress.Address;
			FromDHCPMask = PrefixToMask(settings.FromDHCPAddress.Prefix).ToString();
		}

		// Only the first manual address is taken, because the loop breaks after one pass. An empty
		// list leaves both the manual values and their originals untouched.
		foreach(var address in settings.ManualAddresses)
		{
			// The chained assignment stores the original before the property setter runs, so the
			// check sees the two as equal.
			ManualAddress = _manualAddressOriginal = address.Address;
			ManualMask = _manualMaskOriginal = PrefixToMask(address.Prefix).ToString();
			break;
		}

		// Handlers are detached from the previous array before it is replaced. Without this, the
		// old protocol objects would keep triggering checks after re-initialization.
		UnsubscribeFromProtocolsNotifications();

		// The protocols are cloned so that edits do not touch _settingsOriginal.Protocols, which
		// serves as the comparison baseline.
		Protocols = settings.Protocols.Select(p => p.Clone()).ToArray();
		foreach(var p in Protocols)
		{
			p.PropertyChanged += ProtocolOnPropertyChanged;
		}

		_inited = true;
	}

	public void Dispose()
	{
		UnsubscribeFromProtocolsNotifications();
	}

	private void UnsubscribeFromProtocolsNotifications()
	{
		if(Protocols == null)
			return;

		foreach(var p in Protocols)
		{
			p.PropertyChanged -= ProtocolOnPropertyChanged;
		}
	}

	private void ProtocolOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		CheckForUnsavedChanges();
	}

	private static IPAddress PrefixToMask(int prefix)
	{
		var all = new BitArray(32, true);
		all.LeftShift(32 - prefix);
		var result = new byte[4];
		all.CopyTo(result, 0);
		result = result.Reverse().ToArray();
		return new(result);
	}

	private static int MaskToPrefix(IPAddress address)
	{
		byte[] addressBytes = address.GetAddressBytes();
		var bits = new BitArray(addressBytes);
		return bits.Cast<bool>().Count(item => item);
	}

	public static async Task<OnvifNetworkAdapterSettings> CreateAsync(
		TelreRexChannel channel,
		IOnvifConnectionPointSettings connectionPoint,
		Action<string>? trace,
		CancellationToken cancellationToken)
	{
		// The port falls back to 80 when PortOnvif is null.
		var address = new UriBuilder
		{
			Host = connectionPoint.IP,
			Port = connectionPoint.PortOnvif ?? 80
		};
		var uri = address.Uri;

		var account = new NetworkCredential(connectionPoint.Login, connectionPoint.Password);

		using var onvifConfig = new OnvifCameraConfigurator(channel, uri, account, trace);

		OnvifNetworkConfigOnCamera settings;
		try
		{
			settings = await onvifConfig.GetNetworkConfigAsync(cancellationToken).ConfigureAwait(false);
		}
		catch(global::Onvif.OnvifCameraException ex)
		{
			// Camera-specific ONVIF exceptions are translated before they reach the caller.
			throw OnvifExceptionsTranslator.Translate(ex);
		}

		return new(channel, uri, account, settings);
	}

	public async Task SetManualSettingsAsync(Action<string>? trace, CancellationToken cancellationToken)
	{
		using var onvifConfig = new OnvifCameraConfigurator(Channel, Uri, Account, trace);

		try
		{
			// ManualAddress and ManualMask must be non-null, and the mask must be parseable as an
			// IPAddress. The token and the IPv4 flag come from the original configuration, and the
			// reply becomes the new baseline.
			_settingsOriginal = await onvifConfig.SetManualNetworkAddressAsync(
					_settingsOriginal.Token,
					_settingsOriginal.IsIPv4Enabled,
					new (ManualAddress!, MaskToPrefix(IPAddress.Parse(ManualMask!))),
					Protocols!,
					_settingsOriginal,
					cancellationToken)
				.ConfigureAwait(false);
		}
		catch(global::Onvif.OnvifCameraException ex)
		{
			throw OnvifExceptionsTranslator.Translate(ex);
		}

		// Re-copies the reply into the properties and re-clones the protocols. The explicit check
		// then recomputes HasUnsavedChanges against the new original.
		InitFrom(_settingsOriginal);
		CheckForUnsavedChanges();
	}

	protected override void OnPropertyChanged(string propertyName)
	{
		// Only these three names trigger the check here; protocol edits arrive through
		// ProtocolOnPropertyChanged instead. Running the check before the base call means
		// HasUnsavedChanges is already current when the triggering property's event fires.
		if(propertyName == nameof(IsDHCPEnabled) || propertyName == nameof(ManualAddress) || propertyName == nameof(ManualMask))
		{
			CheckForUnsavedChanges();
		}

		base.OnPropertyChanged(propertyName);
	}

	private void CheckForUnsavedChanges()
	{
		if(!_inited)
			return;

		// Protocols are compared element by element against the original array, using the
		// elements' own equality.
		HasUnsavedChanges =
			IsDHCPEnabled != _settingsOriginal.IsDHCPEnabled
			|| ManualAddress != _manualAddressOriginal
			|| ManualMask != _manualMaskOriginal
			|| !Protocols!.SequenceEqual(_settingsOriginal.Protocols);
	}
}
