/*
 * Events for missing protective equipment. NoProtectiveEquipmentEvent adds a confidence value to
 * an object event, and its ten subclasses add nothing. The missing item is therefore known only
 * from the concrete type.
 */
namespace TelreRex.Analytics.Core
{
    public class NoProtectiveEquipmentEvent : ObjectRelatedEvent
    {
        /// <summary>
        /// Confidence that the equipment is absent; no range is enforced here.
        /// </summary>
        public float NoEquipmentConfidence { get; set; }
    }

    public class NoGlassesEvent : NoProtectiveEquipmentEvent
    {
    }

    public class NoRespiratorEvent : NoProtectiveEquipmentEvent
    {
    }

    public class NoGlovesEvent : NoProtectiveEquipmentEvent
    {
    }

    public class NoBootsEvent : NoProtectiveEquipmentEvent
    {
    }
    public class NoGasMaskEvent : NoProtectiveEquipmentEvent
    {
    }
    public class NoBabushkaEvent : NoProtectiveEquipmentEvent
    {
    }
    public class NoHeadphonesEvent : NoProtectiveEquipmentEvent
    {
    }
    public class NoHelmetEvent : NoProtectiveEquipmentEvent
    {
    }

    public class NoSafetyRopeEvent : NoProtectiveEquipmentEvent
    {
    }
    public class NoCapEvent : NoProtectiveEquipmentEvent
    {
    }
}
