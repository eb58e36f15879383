/*
 * Holds per-channel PTZ speed preferences for IP PTZ and ONVIF cameras, keyed by host, port and
 * channel index. The constructor loads both lists from session data into dictionaries and, when
 * the server collection sends change notifications, subscribes so that removing a server drops its
 * entries. Lookups fall back to a shared default of 40/40, and setters hand Set a callback that
 * writes the new array back into session data.
 */
using Catel;
using Catel.ExceptionHandling;
using Catel.Logging;
using Catel.MVVM;
using Catel.Reflection;
using Catel.Runtime.Serialization;
using Catel.Services;
using Newtonsoft.Json;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Models.Exceptions;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.ptz;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace TelreRex.Configurator.SDK.Services;

/// <summary>
/// With OptIn only members marked JsonProperty are serialized.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PtzUserPreferencesRecord
{
	[JsonProperty]
	public string Host { get; set; }

	[JsonProperty]
	public uint Port { get; set; }

	[JsonProperty]
	public int Index { get; set; }

	[JsonProperty]
	public int PanTiltSpeed { get; set; }
}

public partial class PtzUserPreferencesManager : IDisposable
{
	/// <summary>
	/// Returned by both lookups when a channel has no stored entry.
	/// </summary>
	private static readonly PTZUserPreferences Default = new(40, 40);

	private readonly IDataModel<Config.ISession>
		_settingsStorage;

	private readonly IDisposable? _serversSubscription;
	private readonly Dictionary<ChannelMarker, PTZUserPreferences> _ipPtzPreferences;
	private readonly Dictionary<ChannelMarker, PTZUserPreferences> _onvifPreferences;

	public PtzUserPreferencesManager(IDataModel<Config.ISession> settingsStorage,
		IServersProvider<IVideoServer> videoServersProvider)
	{
		_settingsStorage = settingsStorage;
		// The subscription exists only if the collection implements INotifyCollectionChanged;
		// otherwise removed servers keep their entries.
		if (videoServersProvider.Servers is INotifyCollectionChanged serversNotifyCollection)
		{
			_serversSubscription = new DisposableToken<INotifyCollectionChanged>(serversNotifyCollection,
				token => token.Instance.CollectionChanged += OnServersChanged,
				token => token.Instance.CollectionChanged -= OnServersChanged);
		}

		settingsStorage.Data.IpPtzPreferences ??= Array.Empty<PtzUserPreferencesRecord>();
		// Two stored records with the same host, port and index make ToDictionary throw
		// ArgumentException; the single PanTiltSpeed is passed as both constructor arguments.
		_ipPtzPreferences = _settingsStorage.Data.IpPtzPreferences.ToDictionary(
			record => new ChannelMarker(record.Host, record.Port, record.Index),
			record => new PTZUserPreferences(record.PanTiltSpeed, record.PanTiltSpeed));
		
		settingsStorage.Data.OnvifPreferences ??= Array.Empty<PtzUserPreferencesRecord>();
		_onvifPreferences = _settingsStorage.Data.OnvifPreferences.ToDictionary(
			record => new ChannelMarker(record.Host, record.Port, record.Index),
			record => new PTZUserPreferences(record.PanTiltSpeed, record.PanTiltSpeed));
	}

	public void Dispose()
	{
		_serversSubscription?.Dispose();
	}

	public bool TryGetIpPtz(ChannelMarker marker, out PTZUserPreferences value)
	{
		if (_ipPtzPreferences.TryGetValue(marker, out value))
		{
			return true;
		}

		value = Default;
		return false;
	}

	public bool TryGetOnvif(ChannelMarker marker, out PTZUserPreferences value)
	{
		if (_onvifPreferences.TryGetValue(marker, out value))
		{
			return true;
		}
		
		value = Default;
		return false;
	}

	public void SetIpPtz(ChannelMarker marker, PTZUserPreferences value)
	{
		Set(marker, value, _ipPtzPreferences, newValue => _settingsStorage.Data.IpPtzPreferences = newValue);
	}

	public void SetOnvif(ChannelMarker marker, PTZUserPreferences value)
	{
		Set(marker, value, _onvifPreferences, newValue => _settingsStorage.Data.OnvifPreferences = newValue);
	}

	/// <summary>
	/// Matches on host and port only, so every channel index of a removed server goes; ToArray
	/// takes a snapshot so keys can be removed while looping.
	/// </summary>
	internal static void RemoveInvalidKeys(Dictionary<ChannelMarker, PTZUserPreferences> dictionary,
		IServer[] removedServers)
	{
		foreach (var camMarker in dictionary.Keys.Where(camMarker =>
			removedServers.Any(server => camMarker.Host == server.Host && camMarker.Port == server.Port))
					.ToArray())
		{
			dictionary.Remove(camMarker);
		}
	}

	/// <summary>
	/// Only Remove is handled; Replace or Reset leaves entries, and only the in-memory dictionaries
	/// change here, not the session arrays.
	/// </summary>
	private void OnServersChanged(object? sender, NotifyCollectionChangedEventArgs args)
	{
		if (args.Action == NotifyCollectionChangedAction.Remove)
		{
			var removedServers = args.OldItems!.Cast<IServer>().ToArray();
			RemoveInvalidKeys(_ipPtzPreferences, removedServers);
			RemoveInvalidKeys(_onvifPreferences, removedServers);
		}
	}
}
