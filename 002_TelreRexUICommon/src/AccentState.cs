namespace TelreRex.UICommon;

/// <summary>
/// The values are sent as numbers and follow declaration order. The default, 0, is
/// ACCENT_DISABLED.
/// </summary>
internal enum AccentState
{
    ACCENT_DISABLED = 0,
    ACCENT_ENABLE_GRADIENT = 1,
    ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,
    ACCENT_ENABLE_BLURBEHIND = 3,
    ACCENT_INVALID_STATE = 4
}
