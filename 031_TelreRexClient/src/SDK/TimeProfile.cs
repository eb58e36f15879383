using System.Runtime.Serialization;
using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

/// <summary>
/// A time of day range on some days of the week: one time zone of a schedule.
/// </summary>
[DataContract(Namespace = "")]
public class TimeProfile : NotifyObject
{
    [DataMember(Name = nameof(TimeRange))]
    private TimeRange _timeRange;

    [DataMember(Name = nameof(DaysOfWeek))]
    private DaysOfWeek _daysOfWeek;

    public TimeProfile(TimeRange timeRange, DaysOfWeek daysOfWeek)
    {
        _timeRange = timeRange;
        _daysOfWeek = daysOfWeek;
    }

    public TimeRange TimeRange
    {
        get => _timeRange;
        set => SetProperty(ref _timeRange, value);
    }

    public DaysOfWeek DaysOfWeek
    {
        get => _daysOfWeek;
        set => SetProperty(ref _daysOfWeek, value);
    }

    /// <summary>
    /// Takes the range and days of another profile, so views bound to this one follow the edit.
    /// </summary>
    public void SetTimeProfile(TimeProfile other)
    {
        TimeRange = (TimeRange)other.TimeRange.Clone();
        DaysOfWeek = other.DaysOfWeek;
    }

    /// <summary>
    /// True when the moment falls on one of the days and within the time range, bounds included.
    /// </summary>
    public bool IsActive(DateTime moment)
    {
        var time = moment.TimeOfDay;
        return ((int)DaysOfWeek & (1 << (int)moment.DayOfWeek)) != 0
               && time >= TimeRange.Start && time <= TimeRange.End;
    }

    public TimeProfile Clone() => new((TimeRange)TimeRange.Clone(), DaysOfWeek);
}
