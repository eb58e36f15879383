/*
 * Adds height bounds and a three-second reaction time to the 3D size settings. It inherits the
 * Engine name, zero depth bounds and the size defaults of 0.05 and 0.25.
 */
namespace TelreRex.Analytics.Core;

public class UploadDetectorSettings3D : DetectorSizeSettings3D
{
  #region Properties

  public float MinHeight { get; init; }

  public float MaxHeight { get; init; }
  
  public TimeSpan ReactionTime { get; init; }

  #endregion
  
  #region Lifecycle

  public UploadDetectorSettings3D()
  {
    // Both heights default to 0.
    MinHeight = 0f;
    MaxHeight = 0f;
    ReactionTime = TimeSpan.FromSeconds(3.0);
  }

  #endregion
}
