/*
 * Base passage event that holds an available count and an interval stored as a double.
 */
namespace TelreRex.Analytics.Core
{
    public class PassageExceededTheoryEvent
    {
        public int AvailableCount { get; set; }

        public double Interval { get; set; }
    }
}
