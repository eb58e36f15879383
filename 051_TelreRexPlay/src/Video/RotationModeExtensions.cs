/*
 * Maps a rotation mode to its angle in degrees; any value outside the four named modes maps to 0,
 * the same as no rotation.
 */
using TelreRex.Play.Rendering;

namespace TelreRex.Play.Video;

public static class RotationModeExtensions
{
    public static double ToDegrees(this RotationMode rotationMode)
    {
        return rotationMode switch
        {
            RotationMode.Rotate0 => 0.0,
            RotationMode.Rotate90 => 90,
            RotationMode.Rotate180 => 180,
            RotationMode.Rotate270 => 270,
            _ => 0.0,
        };
    }
}
