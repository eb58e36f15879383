/*
 * Holds a start and an end timestamp, with no check on their order.
 */
namespace TelreRex.Client.SDK.Reports
{
    public class CalendarRange
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }
}
