/*
 * Base settings for 3D detectors. It sets Engine to "TelreRex 3D" and both depth bounds to zero.
 */
namespace TelreRex.Analytics.SDK;

public abstract class DetectorSettings3D : DetectorSettings
{
    public float MinDepth { get; set; }

    public float MaxDepth { get; set; }

    public DetectorSettings3D()
    {
        Engine = "TelreRex 3D";
        MinDepth = 0f;
        MaxDepth = 0f;
    }
}
