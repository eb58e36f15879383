using TelreRex.UICommon;

namespace TelreRex.Client.SDK.Reports;

/// <summary>
/// Activity of the channels from StartDate to EndDate, on DaysOfWeek, between the times of day
/// StartTimeOfDate and EndTimeOfDate.
/// </summary>
public class DeviceActivityReportRequest(
    DateTime startDate,
    DateTime endDate,
    TimeSpan startTimeOfDate,
    TimeSpan endTimeOfDate,
    DaysOfWeek daysOfWeek,
    IReadOnlyList<IServerChannel> channels)
{
    public DateTime StartDate { get; } = startDate;

    public DateTime EndDate { get; } = endDate;

    public TimeSpan StartTimeOfDate { get; } = startTimeOfDate;

    public TimeSpan EndTimeOfDate { get; } = endTimeOfDate;

    public DaysOfWeek DaysOfWeek { get; } = daysOfWeek;

    public IReadOnlyList<IServerChannel> Channels { get; } = channels;
}
