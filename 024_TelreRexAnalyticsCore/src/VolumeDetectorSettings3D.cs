/*
 * Adds height bounds, a three-second reaction time and three separate DataLimits to the inherited
 * 3D size settings.
 */
namespace TelreRex.Analytics.Core;

public class VolumeDetectorSettings3D : DetectorSizeSettings3D
{
  #region Properties

  public float MinHeight { get; init; }

  public float MaxHeight { get; init; }
  
  public TimeSpan ReactionTime { get; init; }

  public DataLimits TotalVolume { get; init; }

  public DataLimits TotalArea { get; init; }

  public DataLimits HeightLimit { get; init; }

  #endregion

  #region Lifecycle

  public VolumeDetectorSettings3D()
  {
    MinHeight = 0f;
    MaxHeight = 0f;
    ReactionTime = TimeSpan.FromSeconds(3.0);
    // Each limit is a fresh DataLimits whose Min and Max start at -1, and no instance is shared
    // between properties.
    TotalVolume = new DataLimits();
    TotalArea = new DataLimits();
    HeightLimit = new DataLimits();
  }

  #endregion
}
