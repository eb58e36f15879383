/*
 * Gathers per-channel activity reports in one change-notifying object and exposes them read-only.
 * IsSearchInProgress flags that a search is running. Adding a report and taking a snapshot both
 * hold the same lock. AddReport skips any report equal to one already held, so each channel marker
 * appears at most once.
 */
using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK.Reports;

public class DeviceActivityReport : NotifyObject
{
    private readonly ObservableCollection<DeviceActivityChannelReport> _channelReports = new();
    private readonly object _syncRoot = new();
    private bool _isSearchInProgress;

    public DeviceActivityReport()
    {
        ChannelsReports = new ReadOnlyObservableCollection<DeviceActivityChannelReport>(_channelReports);
    }

    public bool IsSearchInProgress
    {
        get => _isSearchInProgress;
        set => SetProperty(ref _isSearchInProgress, value);
    }

    public ReadOnlyObservableCollection<DeviceActivityChannelReport> ChannelsReports { get; }

    /// <summary>
    /// Returns a list copied under the lock, so callers enumerate a snapshot instead of the live
    /// collection that AddReport keeps changing.
    /// </summary>
    internal IReadOnlyList<DeviceActivityChannelReport> GetReportsSyncRoot()
    {
        lock (_syncRoot)
        {
            return ChannelsReports.ToList();
        }
    }

    public void AddReport(DeviceActivityChannelReport channelReport)
    {
        if (channelReport == null)
        {
            throw new ArgumentNullException(nameof(channelReport));
        }

        lock (_syncRoot)
        {
            if (!_channelReports.Contains(channelReport))
            {
                _channelReports.Add(channelReport);
            }
        }
    }
}
