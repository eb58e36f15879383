/*
 * Focus command kinds, with None at 0 as the default.
 */
namespace TelreRex.ptz
{
    internal enum FocusCommands
    {
        None = 0,
        FocusIn,
        FocusOut
    }
}
