namespace TelreRex.Analytics.Core;

/// <summary>
/// A person without the vest that the Rockchip protective-equipment detector asks for.
/// </summary>
public class NoVestEvent : NoProtectiveEquipmentEvent
{
}
