/*
 * A protective-equipment event whose constructor sets its Event name to "NoFrameDetected".
 */
namespace TelreRex.Analytics.SDK
{
    public class NoFrameDetectedEvent : NoProtectiveEquipmentEvent
    {
        public NoFrameDetectedEvent() => Event = "NoFrameDetected";
    }
}
