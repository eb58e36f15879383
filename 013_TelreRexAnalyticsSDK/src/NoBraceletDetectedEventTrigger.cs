/*
 * An AutomationTrigger subclass that declares no members of its own, distinguished only by type.
 */
namespace TelreRex.Analytics.SDK
{
    public class NoBraceletDetectedEventTrigger : AutomationTrigger
    {
    }
}
