/*
 * Per-camera constants; the RS455 variant supplies a baseline of 59 and a length-depth scale of
 * 0.0025.
 */
namespace TelreRex.Analytics.Core;

internal abstract class CameraParametersBase {
    public abstract float Baseline { get; }
    public abstract float LengthDepthScale { get; }
}

internal class RS455Parameters : CameraParametersBase {
    public override float Baseline => 59;
    public override float LengthDepthScale => 0.0025f;
}
