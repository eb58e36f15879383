/*
 * Passage event for one trace and channel that adds an id, timestamp, repeat flag and pass count
 * to the theory event's count and interval.
 */
namespace TelreRex.Analytics.Core
{
    public class PassageExceededEvent : PassageExceededTheoryEvent
    {
        public Guid Id { get; set; }

        public DateTime Timestamp { get; set; }

        public Guid TraceId { get; set; }
        public bool IsRepeatedPassage { get; set; }

        public int PassesCount { get; set; }
        public int ChannelID { get; set; }
    }
}
