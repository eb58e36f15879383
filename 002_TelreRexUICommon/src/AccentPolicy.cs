/*
 * Plain field layout pairing an AccentState with three integer settings.
 */
namespace TelreRex.UICommon;

internal struct AccentPolicy
{
    public AccentState AccentState;
    public int AccentFlags;
    public int GradientColor;
    public int AnimationId;
}
