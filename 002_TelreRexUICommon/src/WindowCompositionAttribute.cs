/*
 * Attribute identifiers; only the accent policy entry is defined.
 */
namespace TelreRex.UICommon;

internal enum WindowCompositionAttribute
{
    WCA_ACCENT_POLICY = 19
}
