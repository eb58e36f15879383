/*
 * Callback that receives a schedule's ID as a string.
 */
namespace TelreRex.Client.ViewModels
{
    public delegate void ScheduleRequest(string scheduleID);
}
