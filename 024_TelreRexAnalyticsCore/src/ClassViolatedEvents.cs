/*
 * Max and min variants of ClassViolatedEvent, told apart only by type.
 */
namespace TelreRex.Analytics.Core
{
    public class MaxClassViolatedEvent : ClassViolatedEvent
    {
    }

    public class MinClassViolatedEvent : ClassViolatedEvent
    {
    }
}
