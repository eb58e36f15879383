namespace TelreRex.Analytics.Core;

/// <summary>
/// A person without the frame that the Rockchip bracelet detector also asks for.
/// </summary>
public class NoFrameEvent : NoProtectiveEquipmentEvent
{
}
