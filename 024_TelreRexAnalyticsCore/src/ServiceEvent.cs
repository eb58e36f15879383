/*
 * Abstract branch of the event hierarchy with no members of its own; heat map events derive from
 * it.
 */
namespace TelreRex.Analytics.Core
{
    public abstract class ServiceEvent : AnalyticsEvent
    {
    }
}
