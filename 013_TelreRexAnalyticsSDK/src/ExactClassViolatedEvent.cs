/*
 * A class-violation event whose constructor sets its Event name to "ExactClassViolated".
 */
namespace TelreRex.Analytics.SDK
{
    public class ExactClassViolatedEvent : ClassViolatedEvent
    {
        public ExactClassViolatedEvent() => Event = "ExactClassViolated";
    }
}
