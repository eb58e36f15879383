/*
 * Object events tied to a zone id, with four marker subclasses for arm, leg, head and body.
 */
namespace TelreRex.Analytics.Core
{
    public class SafetyEvent : ObjectRelatedEvent
    {
        public int ZoneID { get; set; }
    }

    public class ArmUnsafeEvent : SafetyEvent
    {
    }
    
    public class LegUnsafeEvent : SafetyEvent
    {
    }
    
    public class HeadUnsafeEvent : SafetyEvent
    {
    }
    
    public class BodyUnsafeEvent : SafetyEvent
    {
    }
}
