/*
 * Collects device-activity results for one channel: the zone list given at construction plus
 * intervals added later through AddInterval. Both are exposed through read-only observable
 * wrappers, so consumers can watch for additions but cannot change the lists. Two reports are
 * equal when their channel markers compare equal, and DeviceActivityReport relies on this to keep
 * one report per channel.
 */
using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK.Reports;

public class DeviceActivityChannelReport
{
    private readonly ObservableCollection<DeviceActivityReportInterval> _intervals = new();

    public DeviceActivityChannelReport(
        Marker channelMarker,
        IReadOnlyList<ZoneActivity> zonesActivities,
        DeviceActivityReportRequest initialRequest)
    {
        ChannelMarker = channelMarker ?? throw new ArgumentNullException(nameof(channelMarker));
        // The caller's list is copied into a new collection, so later changes to that list are not
        // seen here.
        ZonesActivities = new ReadOnlyObservableCollection<ZoneActivity>(
            new ObservableCollection<ZoneActivity>(zonesActivities));
        InitialRequest = initialRequest;
        Intervals = new ReadOnlyObservableCollection<DeviceActivityReportInterval>(_intervals);
    }

    public Marker ChannelMarker { get; }

    public ReadOnlyObservableCollection<ZoneActivity> ZonesActivities { get; }

    public ReadOnlyObservableCollection<DeviceActivityReportInterval> Intervals { get; }

    public DeviceActivityReportRequest InitialRequest { get; }

    /// <summary>
    /// All returns true for an empty collection, so a report with no intervals counts as empty. A
    /// report whose intervals all have zero activity does too.
    /// </summary>
    public bool IsEmptyData()
    {
        return _intervals.All(interval => interval.IsNoData);
    }

    public void AddInterval(DateTime startDateTime, DateTime endDateTime, double activity, int zoneId)
    {
        _intervals.Add(new DeviceActivityReportInterval(startDateTime, endDateTime, activity, zoneId));
    }

    public override bool Equals(object? obj)
    {
        return obj is DeviceActivityChannelReport report && ChannelMarker == report.ChannelMarker;
    }

    public override int GetHashCode()
    {
        // Hashes only the marker, which keeps it consistent with Equals.
        return HashCode.Combine(ChannelMarker);
    }
}
