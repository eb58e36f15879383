/*
 * A protective-equipment event whose constructor sets its Event name to "NoBraceletDetected".
 */
namespace TelreRex.Analytics.SDK
{
    public class NoBraceletDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoBraceletDetectedEvent() => Event = "NoBraceletDetected";
    }
}
