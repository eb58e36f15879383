/*
 * Zoom command kinds, with None at 0 as the default.
 */
namespace TelreRex.ptz
{
    internal enum ZoomCommands
    {
        None = 0,
        ZoomIn,
        ZoomOut
    }
}
