using TelreRex.Client.SDK.Reports;

namespace TelreRex.Reports.DeviceActivity.ViewModels;

/// <summary>
/// What a channel's device-activity view shows: each zone with its active share, and the zone's
/// intervals with their activity, for the screen and for the image export.
/// </summary>
internal class DeviceActivityChannelReportViewModel
{
    public DeviceActivityChannelReportViewModel(DeviceActivityChannelReportModel model)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
        Zones = model.ZonesActivities
            .Select(zone => new ZoneIntervals(zone, model.Intervals.Where(x => x.ZoneId == zone.Id).ToList()))
            .ToList();
    }

    public DeviceActivityChannelReportModel Model { get; }

    public IReadOnlyList<ZoneIntervals> Zones { get; }

    /// <summary>
    /// A zone and its intervals; Percent is the zone's active share of the time observed.
    /// </summary>
    internal record ZoneIntervals(ZoneActivity Zone, IReadOnlyList<DeviceActivityReportInterval> Intervals)
    {
        public double Percent => Zone.Active + Zone.NonActive > 0 ? Zone.Active / (Zone.Active + Zone.NonActive) * 100 : 0;
    }
}
