/*
 * Mutable pair of System.Drawing colors, one for the legs and one for the body.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public struct ColorCoveralls
{
    public Color LegsColor;
    public Color BodyColor;
}
