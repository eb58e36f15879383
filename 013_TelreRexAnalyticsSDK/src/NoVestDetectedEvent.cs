/*
 * A protective-equipment event whose constructor sets its Event name to "NoVestDetected".
 */
namespace TelreRex.Analytics.SDK
{
    public class NoVestDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoVestDetectedEvent() => Event = "NoVestDetected";
    }
}
