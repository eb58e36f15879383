using System.Collections.ObjectModel;
using TelreRex.Client.Models;

namespace TelreRex.Client;

/// <summary>
/// The user's schedules, edited in place and saved with the user profile.
/// </summary>
public interface IScheduleOptions
{
    ObservableCollection<Schedule> Schedules { get; }

    /// <summary>
    /// The schedule with that ID, or the default schedule when there is none.
    /// </summary>
    Schedule FindSchedule(string scheduleID);
}
