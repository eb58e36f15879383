/*
 * Tracks the state of the server's four network adapters and turns it into user-visible warnings.
 * The constructor builds one status object per adapter and registers a reporter with a watcher
 * obtained from the server. When the watcher reports, the reporter copies each array into the
 * adapter flags. For disconnections and low speed it also keeps one warning string per kind in the
 * shared warnings collection, replacing it when the text changes. Clear resets the flags and
 * removes both warnings. Dispose releases the watcher.
 */
using TelreRex.UICommon.Collections;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class EthernetAdaptersStates : NotifyObject, IDisposable
{
	/// <summary>
	/// Fixed adapter count; every report array and mask is read at indexes 0 to 3, so a shorter
	/// array throws.
	/// </summary>
	private const int EthernetAdaptersCount = 4;

	private readonly IDisposable _ethernetAdaptersWatcher;
	private readonly EthernetAdaptersStatesReporter _reporter;

	public IReadOnlyList<EthernetAdapterStatus> EthernetAdapters { get; }

	public EthernetAdaptersStates(VideoServer server, AdvancedObservableCollection<string> warnings)
	{
		List<EthernetAdapterStatus> adapters = new List<EthernetAdapterStatus>(EthernetAdaptersCount);
		for (int i = 0; i < EthernetAdaptersCount; i++)
		{
			adapters.Add(new(i));
		}
		EthernetAdapters = adapters;
		_reporter = new EthernetAdaptersStatesReporter(this, warnings);
		// The reporter must exist before the watcher is created, because the watcher is given it
		// to call.
		_ethernetAdaptersWatcher = server.CreateNetworkAdaptersWatcher(_reporter);
	}

	public void Dispose()
	{
		_ethernetAdaptersWatcher.Dispose();
	}

	/// <summary>
	/// Сбрасывает флаги состояний.
	/// </summary>
	public void Clear()
	{
		foreach (EthernetAdapterStatus adapter in EthernetAdapters)
		{
			adapter.Clear();
		}
		// Forgetting the reported strings means the next report adds its warning again, even if
		// the state is unchanged.
		_reporter.Clear();
	}

	/// <summary>
	/// Joins the names of the adapters whose mask entry is true; for example, {true, false, false,
	/// true} gives adapter 1 and adapter 4 (clients), separated by ", ".
	/// </summary>
	public static string GetNetworkAdaptersNames(bool[] ethernetMask)
	{
		var builder = new System.Text.StringBuilder();
		for (int i = 0; i < EthernetAdaptersCount; i++)
		{
			if (ethernetMask[i])
			{
				if (builder.Length > 0)
					builder.Append(", ");
				builder.Append(GetNetworkAdapterAdapterName(i));
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Indexes 1 and 2 carry a cameras suffix and index 3 a clients suffix; numbering shown to the
	/// user starts at 1.
	/// </summary>
	private static string GetNetworkAdapterAdapterName(int index)
	{
		switch (index)
		{
			case 0:
				return Localization.NetworkAdapter + " 1";
			case 1:
				return Localization.NetworkAdapter + " 2 (" + Localization.Cameras + ")";
			case 2:
				return Localization.NetworkAdapter + " 3 (" + Localization.Cameras + ")";
			case 3:
				return Localization.NetworkAdapter + " 4 (" + Localization.Clients + ")";
			default:
				return $"{Localization.NetworkAdapter} {index + 1}";
		}
	}

	/// <summary>
	/// Receives the watcher's callbacks; it keeps the last warning text added for each kind so that
	/// it can remove exactly that string later.
	/// </summary>
	private class EthernetAdaptersStatesReporter : TelreRex.EthernetAdaptersStates.IReporter
	{
		private readonly EthernetAdaptersStates _statistic;
		private readonly AdvancedObservableCollection<string> _warnings;
		/// <summary>
		/// Null means no disconnection warning is currently in the collection.
		/// </summary>
		private string? _disconnectedStatusReported;
		private string? _lowSpeedStatusReported;

		public EthernetAdaptersStatesReporter(EthernetAdaptersStates statistic, AdvancedObservableCollection<string> warnings)
		{
			_statistic = statistic;
			_warnings = warnings;
		}

		public void ReportDisconnected(TelreRexServer server, bool[] disconnected)
		{
			for (int i = 0; i < EthernetAdaptersCount; i++)
			{
				_statistic.EthernetAdapters[i].IsDisconnected = disconnected[i];
			}

			string? disconnectStatus = null;
			// With no adapter flagged, the status stays null, so the comparison below removes any
			// earlier warning.
			if (disconnected.Any(item => item))
				disconnectStatus = string.Format(Localization.EthernetAdapterNotConnectedMessageTemplate,
					EthernetAdaptersStates.GetNetworkAdaptersNames(disconnected));
			// An unchanged message leaves the collection alone, so repeated reports cause no
			// churn.
			if (disconnectStatus == _disconnectedStatusReported)
				return;

			// The remove and add happen under the collection's SyncRoot, so other users of that
			// lock never see both warnings or neither.
			lock (_warnings.SyncRoot)
			{
				if (_disconnectedStatusReported != null)
					_warnings.Remove(_disconnectedStatusReported);
				_disconnectedStatusReported = disconnectStatus;
				if (_disconnectedStatusReported != null)
					_warnings.Add(_disconnectedStatusReported);
			}
		}

		public void ReportLowSpeed(TelreRexServer server, bool[] lowSpeed)
		{
			for (int i = 0; i < EthernetAdaptersCount; i++)
			{
				_statistic.EthernetAdapters[i].IsLowSpeed = lowSpeed[i];
			}

			string? lowSpeedStatus = null;
			if (lowSpeed.Any(item => item))
				lowSpeedStatus = string.Format(Localization.EthernetAdapterLowSpeedMessageTemplate,
					EthernetAdaptersStates.GetNetworkAdaptersNames(lowSpeed));
			if (lowSpeedStatus == _lowSpeedStatusReported)
				return;

			lock (_warnings.SyncRoot)
			{
				if (_lowSpeedStatusReported != null)
					_warnings.Remove(_lowSpeedStatusReported);
				this._lowSpeedStatusReported = lowSpeedStatus;
				if (_lowSpeedStatusReported != null)
					_warnings.Add(_lowSpeedStatusReported);
			}
		}

		/// <summary>
		/// DHCP state only updates flags and never produces a warning.
		/// </summary>
		public void ReportDHCPAddressReceiving(TelreRexServer server, bool[] dhcpAddressReceiving)
		{
			for (int i = 0; i < EthernetAdaptersCount; i++)
			{
				_statistic.EthernetAdapters[i].IsDHCPAddressReceiving = dhcpAddressReceiving[i];
			}
		}

		public void Clear()
		{
			lock (_warnings.SyncRoot)
			{
				if (_disconnectedStatusReported != null)
				{
					_warnings.Remove(_disconnectedStatusReported);
					this._disconnectedStatusReported = null;
				}
				if (_lowSpeedStatusReported != null)
				{
					_warnings.Remove(_lowSpeedStatusReported);
					this._lowSpeedStatusReported = null;
				}
			}
		}
	}
}
