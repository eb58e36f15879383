/*
 * Merges the settings of several video servers into one editable view. The constructor asks each
 * server for its time, storage, SNMP and common settings objects. Each public value shows the
 * shared setting when every server agrees, or a null or sentinel when they differ, with an
 * "…TheSame" flag beside it. A setter writes the value to every server's object, then the matching
 * Update method rebuilds the merged value and flags, and HasUnsavedChanges is recomputed over all
 * objects. A one-second timer refreshes the approximate clock, SaveAsync sends only changed
 * objects in parallel, and Dispose unhooks events, stops the timer and disposes every object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared.Common;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class ManyServersCommonSettings : NotifyObject, IServersCommonSettings
{
	public bool AreServersTimeTheSame
	{
		get => _areServersTimeTheSame;
		private set => SetProperty(ref _areServersTimeTheSame, value);
	}
	public DateTime ApproximateTime
	{
		get => _approximateTime;
		private set => SetProperty(ref _approximateTime, value);
	}
	/// <summary>
	/// Writes the same clock value to every server with no equality check, so repeated calls always
	/// write again. It then calls OnTick directly so ApproximateTime and AreServersTimeTheSame
	/// reflect the new time at once instead of after the next timer tick, up to a second later.
	/// </summary>
	public void SetDateTime(DateTime value)
	{
		foreach (var setting in _timeSettings)
		{
			setting.SetDateTime(value);
		}

		OnTick(null);
		HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
	}
	public bool AreNtpServerAddressTheSame
	{
		get => _areNtpServerAddressTheSame;
		private set => SetProperty(ref _areNtpServerAddressTheSame, value);
	}
	/// <summary>
	/// Reads null when the servers' addresses differ, so while they are mixed, assigning null
	/// equals the merged value and is ignored; any other value is written to every server and the
	/// merged state is rebuilt.
	/// </summary>
	public string? NtpServerAddress
	{
		get => _ntpServerAddress;
		set
		{
			if (value == _ntpServerAddress)
				return;

			foreach (var setting in _timeSettings)
			{
				setting.NtpServerAddress = value;
			}

			UpdateNtpServerAddress();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreTimezoneOffsetTheSame
	{
		get => _areTimezoneOffsetTheSame;
		private set => SetProperty(ref _areTimezoneOffsetTheSame, value);
	}
	/// <summary>
	/// Reads TimeSpan.MinValue when the servers' offsets differ and TimeSpan.Zero when there are no
	/// servers, so assigning either of those in the matching state returns without writing
	/// anything.
	/// </summary>
	public TimeSpan TimezoneOffset
	{
		get => _timezoneOffset;
		set
		{
			if (value == _timezoneOffset)
				return;

			foreach (var setting in _timeSettings)
			{
				setting.TimezoneOffset = value;
			}

			UpdateTimezoneOffset();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreArchiveEncryptionSupported
	{
		get => _areArchiveEncryptionSupported;
		private set => SetProperty(ref _areArchiveEncryptionSupported, value);
	}
	public bool AreArchiveEncryptionTheSame
	{
		get => _areArchiveEncryptionTheSame;
		private set => SetProperty(ref _areArchiveEncryptionTheSame, value);
	}
	/// <summary>
	/// The setter acts only on false: true and null return at once. False clears the archive
	/// password on every storage settings object, with no equality check, so it writes even when
	/// encryption already reads false.
	/// </summary>
	public bool? AreArchiveEncryptionEnabled
	{
		get => _areArchiveEncryptionEnabled;
		set
		{
			if (value != false)
				return;

			foreach (var setting in _storageCommonSettings)
			{
				setting.ArchiveEncryptionPassword = null;
			}

			UpdateEncryption();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	/// <summary>
	/// Write-only, with no equality or null check: every assignment, null included, is copied to
	/// every storage settings object before the merged encryption state is rebuilt.
	/// </summary>
	public string? ArchiveEncryptionPassword
	{
		set
		{
			foreach (var setting in _storageCommonSettings)
			{
				setting.ArchiveEncryptionPassword = value;
			}

			UpdateEncryption();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreMDRSupported
	{
		get => _areMdrSupported;
		private set => SetProperty(ref _areMdrSupported, value);
	}
	public bool AreMDREnabledTheSame
	{
		get => _areMdrEnabledTheSame;
		private set => SetProperty(ref _areMdrEnabledTheSame, value);
	}
	public bool? AreMDREnabled
	{
		get => _areMdrEnabled;
		set
		{
			// Null stands for the mixed state shown by the getter, so it is never written to the
			// servers. Only a concrete value that differs from the merged one is pushed to every
			// storage settings object.
			if (value is null || value == _areMdrEnabled)
				return;

			foreach (var setting in _storageCommonSettings)
			{
				setting.IsMDREnabled = value.Value;
			}

			UpdateAreMDREnabled();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreSNMPExist
	{
		get => _areSnmpExist;
		private set => SetProperty(ref _areSnmpExist, value);
	}
	public bool AreSNMPEnabledTheSame
	{
		get => _areSnmpEnabledTheSame;
		private set => SetProperty(ref _areSnmpEnabledTheSame, value);
	}
	public bool? AreSNMPEnabled
	{
		get => _areSnmpEnabled;
		set
		{
			if (value is null || value == _areSnmpEnabled)
				return;

			foreach (var setting in _snmpSettings)
			{
				setting.IsSNMPEnabled = value.Value;
			}

			UpdateSNMP();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreSNMPTrapAddressTheSame
	{
		get => _areSNMPTrapAddressTheSame;
		private set => SetProperty(ref _areSNMPTrapAddressTheSame, value);
	}
	public string? SNMPTrapAddress
	{
		get => _snmpTrapAddress;
		set
		{
			// Because null is rejected here, this property cannot clear the trap address. A mixed
			// state, which reads as null, is replaced by any non-null value.
			if (value is null || value == _snmpTrapAddress)
				return;

			foreach (var setting in _snmpSettings)
			{
				setting.SNMPTrapAddress = value;
			}

			UpdateSNMP();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreSNMPTrapPortTheSame
	{
		get => _areSNMPTrapPortTheSame;
		private set => SetProperty(ref _areSNMPTrapPortTheSame, value);
	}
	public uint? SNMPTrapPort
	{
		get => _snmpTrapPort;
		set
		{
			if (value is null || value == _snmpTrapPort)
				return;

			foreach (var setting in _snmpSettings)
			{
				setting.SNMPTrapPort = value.Value;
			}

			UpdateSNMP();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreAuthServersSupported
	{
		get => _areAuthServersSupported;
		private set => SetProperty(ref _areAuthServersSupported, value);
	}
	/// <summary>
	/// Same pattern as the SNMP setters: null, which means the servers disagree, is ignored, and a
	/// new concrete value is copied to every server's common settings.
	/// </summary>
	public bool? AreAuthServersEnabled
	{
		get => _areAuthServersEnabled;
		set
		{
			if (value is null || value == _areAuthServersEnabled)
				return;

			foreach (var setting in _commonSettings)
			{
				setting.IsAuthServerEnabled = value.Value;
			}

			UpdateAuthServers();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreAuthServersEnabledTheSame
	{
		get => _areAuthServersEnabledTheSame;
		private set => SetProperty(ref _areAuthServersEnabledTheSame, value);
	}
	public string? AuthServersAddress
	{
		get => _authServersAddress;
		set
		{
			if (value is null || value == _authServersAddress)
				return;

			foreach (var setting in _commonSettings)
			{
				setting.AuthServerAddress = value;
			}

			UpdateAuthServers();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreAuthServersAddressTheSame
	{
		get => _areAuthServersAddressTheSame;
		private set => SetProperty(ref _areAuthServersAddressTheSame, value);
	}
	public uint? AuthServersPort
	{
		get => _authServersPort;
		set
		{
			if (value is null || value == _authServersPort)
				return;

			foreach (var setting in _commonSettings)
			{
				setting.AuthServerPort = value.Value;
			}

			UpdateAuthServers();
			HasUnsavedChanges = _allSettings.Any(s => s.HasUnsavedChanges);
		}
	}
	public bool AreAuthServersPortTheSame
	{
		get => _areAuthServersPortTheSame;
		private set => SetProperty(ref _areAuthServersPortTheSame, value);
	}
	/// <summary>
	/// Recomputed only by this class's own setters, SetDateTime and SaveAsync. A change made
	/// directly on a server's settings object does not update it, because OnSettingsPropertyChanged
	/// forwards only HasExternalChanges.
	/// </summary>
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
	private IReadOnlyList<IVideoServer> Servers
	{
		get;
	}

	/// <summary>
	/// The order matters: the four arrays must exist before the Update methods read them, and the
	/// merged state is built before the event handlers are attached. The timer's first tick comes
	/// after one second, so OnTick is called once here. Timer ticks run on thread-pool threads, so
	/// PropertyChanged raised from OnTick arrives off the caller's thread.
	/// </summary>
	public ManyServersCommonSettings(IReadOnlyList<IVideoServer> servers)
	{
		Servers = servers;

		_timeSettings = Servers.Select(s => s.CreateTimeSettings()).ToArray();
		_storageCommonSettings = Servers.Select(s => s.CreateStorageCommonSettings()).ToArray();
		_snmpSettings = Servers.Select(s => s.CreateSNMPSettings()).ToArray();
		_commonSettings = Servers.Select(s => s.CreateCommonSettings()).ToArray();
		// Holds four objects per server, grouped as all time settings, then storage, SNMP and
		// common. With 3 servers it has 12 entries.
		_allSettings = _timeSettings.Cast<ISettings>().Concat(_storageCommonSettings).Concat(_snmpSettings).Concat(_commonSettings).ToArray();

		UpdateNtpServerAddress();
		UpdateTimezoneOffset();
		UpdateEncryption();
		UpdateAreMDREnabled();
		UpdateSNMP();
		UpdateAuthServers();

		foreach (var setting in _allSettings)
		{
			setting.PropertyChanged += OnSettingsPropertyChanged;
		}

		_timer = new Timer(OnTick, null, TimeSpan.FromSeconds(1.0), TimeSpan.FromSeconds(1.0));
		OnTick(null);
	}

	/// <summary>
	/// Handlers are removed first, so events raised while the settings are disposed do not reach
	/// this object. The timer is stopped before the settings are disposed, so no new ticks are
	/// scheduled to read them.
	/// </summary>
	public void Dispose()
	{
		foreach (var setting in _allSettings)
		{
			setting.PropertyChanged -= OnSettingsPropertyChanged;
		}

		_timer.Dispose();

		foreach (var setting in _allSettings)
		{
			setting.Dispose();
		}
	}

	public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
	{
		// All servers save at once, so a failure on one does not stop the others from being sent.
		// Only the settings changed here are saved: a server's common settings hold its time
		// settings too, and saving them unchanged would write the old NTP address and offset back.
		await Task.WhenAll(_allSettings.Where(s => s.HasUnsavedChanges).Select(s => s.SaveAsync(trace, cancellationToken, suppressReconnection))).ConfigureAwait(false);

		// Reached only if every save finishes. If any save throws, Task.WhenAll rethrows and both
		// flags keep their earlier values, so unsaved changes stay visible.
		HasUnsavedChanges = HasExternalChanges = false;
	}

	/// <summary>
	/// A server's external-change flag is folded into a single "any server" flag. Other property
	/// changes on the settings objects are not forwarded.
	/// </summary>
	private void OnSettingsPropertyChanged(object? sender, PropertyChangedEventArgs args)
	{
		if (args.PropertyName == nameof(HasExternalChanges))
		{
			HasExternalChanges = _allSettings.Any(s => s.HasExternalChanges);
		}
	}

	/// <summary>
	/// Takes the first server's clock as ApproximateTime and checks every clock against it.
	/// Example: with clocks at 12:00:00 and 12:00:01.5 the gap is 1.5 s, which is under 2 s, so the
	/// times count as the same. At 12:00:02 the gap is exactly 2 s, which is not under 2, so the
	/// flag is false. With no servers the time is DateTime.MinValue and the flag is true.
	/// </summary>
	private void OnTick(object? state)
	{
		var first = _timeSettings.FirstOrDefault();

		if (first is not null)
		{
			ApproximateTime = first.DateTime;
			AreServersTimeTheSame = _timeSettings.All(s => s.DateTime.Subtract(ApproximateTime).Duration() < TimeSpan.FromSeconds(2.0));
		}
		else
		{
			ApproximateTime = DateTime.MinValue;
			AreServersTimeTheSame = true;
		}
	}

	private void UpdateNtpServerAddress()
	{
		var first = _timeSettings.FirstOrDefault();

		if (first is not null)
		{
			AreNtpServerAddressTheSame = _timeSettings.All(s => s.NtpServerAddress == first.NtpServerAddress);
			// SetProperty is called with the public name so bindings on NtpServerAddress are
			// notified, while the field is set directly without pushing the value back to the
			// servers as the public setter would.
			SetProperty(ref _ntpServerAddress, AreNtpServerAddressTheSame ? first.NtpServerAddress : null, nameof(NtpServerAddress));
		}
		else
		{
			AreNtpServerAddressTheSame = true;
			SetProperty(ref _ntpServerAddress, string.Empty, nameof(NtpServerAddress));
		}
	}

	private void UpdateTimezoneOffset()
	{
		var first = _timeSettings.FirstOrDefault();

		if (first is not null)
		{
			AreTimezoneOffsetTheSame = _timeSettings.All(s => s.TimezoneOffset == first.TimezoneOffset);
			SetProperty(ref _timezoneOffset, AreTimezoneOffsetTheSame ? first.TimezoneOffset : TimeSpan.MinValue, nameof(TimezoneOffset));
		}
		else
		{
			AreTimezoneOffsetTheSame = true;
			SetProperty(ref _timezoneOffset, TimeSpan.Zero, nameof(TimezoneOffset));
		}
	}

	/// <summary>
	/// "Supported" is true if any server supports encryption, but "TheSame" also requires every
	/// server to support it. Example: two servers, both supported and both enabled, give true. If
	/// one is enabled and one is not, or one is unsupported, the result is null. With no servers,
	/// AreArchiveEncryptionTheSame keeps its previous value.
	/// </summary>
	private void UpdateEncryption()
	{
		var first = _storageCommonSettings.FirstOrDefault();

		if (first is not null)
		{
			AreArchiveEncryptionSupported = _storageCommonSettings.Any(s => s.IsArchiveEncryptionSupported);
			AreArchiveEncryptionTheSame = _storageCommonSettings.All(s => s.IsArchiveEncryptionSupported && s.IsArchiveEncryptionEnabled == first.IsArchiveEncryptionEnabled);
			var areEncryptionEnabled = _storageCommonSettings.All(s => s.IsArchiveEncryptionEnabled);
			// When TheSame holds, every server matches the first, so the All result equals the
			// first server's enabled state.
			SetProperty(ref _areArchiveEncryptionEnabled, AreArchiveEncryptionTheSame ? areEncryptionEnabled : null, nameof(AreArchiveEncryptionEnabled));
		}
		else
		{
			AreArchiveEncryptionSupported = false;
			SetProperty(ref _areArchiveEncryptionEnabled, null, nameof(AreArchiveEncryptionEnabled));
		}
	}

	/// <summary>
	/// Support is "any server", but the equality check compares IsMDREnabled on every server
	/// whether or not it supports MDR.
	/// </summary>
	private void UpdateAreMDREnabled()
	{
		var first = _storageCommonSettings.FirstOrDefault();

		if (first is not null)
		{
			AreMDRSupported = _storageCommonSettings.Any(s => s.IsMDRSupported);
			AreMDREnabledTheSame = _storageCommonSettings.All(s => s.IsMDREnabled == first.IsMDREnabled);
			SetProperty(ref _areMdrEnabled, AreMDREnabledTheSame ? first.IsMDREnabled : null, nameof(AreMDREnabled));
		}
		else
		{
			AreMDRSupported = false;
			AreMDREnabledTheSame = true;
			SetProperty(ref _areMdrEnabled, null, nameof(AreMDREnabled));
		}
	}

	/// <summary>
	/// The enabled state, trap address and trap port are merged independently. Example: equal
	/// addresses but different ports give a concrete SNMPTrapAddress and a null SNMPTrapPort.
	/// </summary>
	private void UpdateSNMP()
	{
		var first = _snmpSettings.FirstOrDefault();

		if (first is not null)
		{
			AreSNMPExist = _snmpSettings.Any(s => s.IsSNMPExist);
			AreSNMPEnabledTheSame = _snmpSettings.All(s => s.IsSNMPEnabled == first.IsSNMPEnabled);
			AreSNMPTrapAddressTheSame = _snmpSettings.All(s => s.SNMPTrapAddress == first.SNMPTrapAddress);
			AreSNMPTrapPortTheSame = _snmpSettings.All(s => s.SNMPTrapPort == first.SNMPTrapPort);
			SetProperty(ref _areSnmpEnabled, AreSNMPEnabledTheSame ? first.IsSNMPEnabled : null, nameof(AreSNMPEnabled));
			SetProperty(ref _snmpTrapAddress, AreSNMPTrapAddressTheSame ? first.SNMPTrapAddress : null, nameof(SNMPTrapAddress));
			SetProperty(ref _snmpTrapPort, AreSNMPTrapPortTheSame ? first.SNMPTrapPort : null, nameof(SNMPTrapPort));
		}
		else
		{
			AreSNMPExist = false;
			AreSNMPEnabledTheSame = true;
			AreSNMPTrapAddressTheSame = true;
			AreSNMPTrapPortTheSame = true;
			SetProperty(ref _areSnmpEnabled, null, nameof(AreSNMPEnabled));
			SetProperty(ref _snmpTrapAddress, null, nameof(SNMPTrapAddress));
			SetProperty(ref _snmpTrapPort, null, nameof(SNMPTrapPort));
		}
	}

	/// <summary>
	/// Mirrors UpdateSNMP for the authentication server's enabled state, address and port, taken
	/// from each server's common settings.
	/// </summary>
	private void UpdateAuthServers()
	{
		var first = _commonSettings.FirstOrDefault();

		if (first is not null)
		{
			AreAuthServersSupported = _commonSettings.Any(s => s.IsAuthServerSupported);
			AreAuthServersEnabledTheSame = _commonSettings.All(s => s.IsAuthServerEnabled == first.IsAuthServerEnabled);
			AreAuthServersAddressTheSame = _commonSettings.All(s => s.AuthServerAddress == first.AuthServerAddress);
			AreAuthServersPortTheSame = _commonSettings.All(s => s.AuthServerPort == first.AuthServerPort);
			SetProperty(ref _areAuthServersEnabled, AreAuthServersEnabledTheSame ? first.IsAuthServerEnabled : null, nameof(AreAuthServersEnabled));
			SetProperty(ref _authServersAddress, AreAuthServersAddressTheSame ? first.AuthServerAddress : null, nameof(AuthServersAddress));
			SetProperty(ref _authServersPort, AreAuthServersPortTheSame ? first.AuthServerPort : null, nameof(AuthServersPort));
		}
		else
		{
			AreAuthServersSupported = false;
			AreAuthServersEnabledTheSame = true;
			AreAuthServersAddressTheSame = true;
			AreAuthServersPortTheSame = true;
			SetProperty(ref _areAuthServersEnabled, null, nameof(AreAuthServersEnabled));
			SetProperty(ref _authServersAddress, null, nameof(AuthServersAddress));
			SetProperty(ref _authServersPort, null, nameof(AuthServersPort));
		}
	}

	private bool _areServersTimeTheSame;
	private DateTime _approximateTime;
	private bool _areNtpServerAddressTheSame;
	private string? _ntpServerAddress;
	private bool _areTimezoneOffsetTheSame;
	private TimeSpan _timezoneOffset;
	private bool _areArchiveEncryptionSupported;
	private bool _areArchiveEncryptionTheSame;
	/// <summary>
	/// The constructor's UpdateEncryption call overwrites this starting value.
	/// </summary>
	private bool? _areArchiveEncryptionEnabled = false;
	private bool _areMdrSupported;
	private bool _areMdrEnabledTheSame;
	private bool? _areMdrEnabled;
	private bool _areSnmpExist;
	private bool _areSnmpEnabledTheSame;
	private bool? _areSnmpEnabled;
	private bool _areSNMPTrapAddressTheSame;
	private string? _snmpTrapAddress;
	private bool _areSNMPTrapPortTheSame;
	private uint? _snmpTrapPort;
	private bool _areAuthServersSupported;
	private bool? _areAuthServersEnabled;
	private bool _areAuthServersEnabledTheSame;
	private string? _authServersAddress;
	private bool _areAuthServersAddressTheSame;
	private uint? _authServersPort;
	private bool _areAuthServersPortTheSame;
	private bool _hasUnsavedChanges;
	private bool _hasExternalChanges;
	/// <summary>
	/// Created in the constructor with a one-second due time and period; it is disposed in Dispose.
	/// </summary>
	private readonly Timer _timer;
	private readonly IServerTimeSettings[] _timeSettings;
	private readonly IStorageCommonSettings[] _storageCommonSettings;
	private readonly ISnmpSettings[] _snmpSettings;
	private readonly ICommonSettings[] _commonSettings;
	/// <summary>
	/// Used to aggregate HasUnsavedChanges and HasExternalChanges and to subscribe, save and
	/// dispose all settings objects.
	/// </summary>
	private readonly ISettings[] _allSettings;
}
