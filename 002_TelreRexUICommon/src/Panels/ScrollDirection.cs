/*
 * Scroll axis; Vertical is the default zero value.
 */
namespace TelreRex.UICommon.Panels;

public enum ScrollDirection
{
    Vertical,
    Horizontal
}
