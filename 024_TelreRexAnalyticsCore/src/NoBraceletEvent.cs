namespace TelreRex.Analytics.Core;

/// <summary>
/// A person without the bracelet that the Rockchip bracelet detector looks for.
/// </summary>
public class NoBraceletEvent : NoProtectiveEquipmentEvent
{
}
