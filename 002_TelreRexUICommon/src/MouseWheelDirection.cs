/*
 * Wheel direction, with None as the default zero value.
 */
namespace TelreRex.UICommon;

public enum MouseWheelDirection
{
    None,
    Up,
    Down,
}
