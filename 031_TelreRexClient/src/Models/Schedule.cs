using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

/// <summary>
/// A named set of time zones (TimeProfiles). Rules, feeds and panels keep a schedule's ID and ask
/// IScheduleOptions for it when an event arrives.
/// </summary>
[DataContract(Namespace = "")]
public class Schedule : NotifyObject, ICloneable
{
    /// <summary>
    /// The ID of the default schedule; rules saved without a schedule carry it.
    /// </summary>
    public static readonly string DefaultScheduleID = Guid.Empty.ToString("N");

    [DataMember(Name = nameof(ScheduleID))]
    private string _scheduleID;

    [DataMember(Name = nameof(ScheduleName))]
    private string _scheduleName;

    [DataMember(Name = nameof(TimeProfiles))]
    private ObservableCollection<TimeProfile> _timeProfiles;

    public Schedule(string scheduleName)
        : this(Guid.NewGuid().ToString("N"), scheduleName, [])
    {
    }

    private Schedule(string scheduleID, string scheduleName, IEnumerable<TimeProfile> timeProfiles)
    {
        _scheduleID = scheduleID;
        _scheduleName = scheduleName;
        _timeProfiles = new ObservableCollection<TimeProfile>(timeProfiles);
    }

    /// <summary>
    /// Every day, all day; a new instance each time, since schedules are edited in place.
    /// </summary>
    public static Schedule DefaultSchedule =>
        new(DefaultScheduleID, "По умолчанию", [new TimeProfile(TimeRange.AllDay, DaysOfWeek.Anyday)]);

    public string ScheduleID => _scheduleID;

    public string ScheduleName
    {
        get => _scheduleName;
        set => SetProperty(ref _scheduleName, value);
    }

    public ObservableCollection<TimeProfile> TimeProfiles => _timeProfiles;

    /// <summary>
    /// A copy under a new ID, with copies of the time zones.
    /// </summary>
    public object Clone() => new Schedule(Guid.NewGuid().ToString("N"), ScheduleName, TimeProfiles.Select(x => x.Clone()));

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _timeProfiles ??= [];
    }

    public override string ToString() => ScheduleName;
}
