/*
 * Immutable records bundling a device's interval reports with per-zone active and non-active
 * values.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

public record ZoneActivity(int Id, double Active, double NonActive);

public record DeviceActivityReport(
    IReadOnlyList<DeviceActivityIntervalReport> Intervals,
    IReadOnlyList<ZoneActivity> ZonesActivities);
