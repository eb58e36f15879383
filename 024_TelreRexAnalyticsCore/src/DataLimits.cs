/*
 * Holds a float Min and Max pair, used by the 3D settings; both start at -1 unless an initializer
 * sets them.
 */
namespace TelreRex.Analytics.Core;

public class DataLimits
{
  #region Properties

  public float Min { get; init; }

  public float Max { get; init; } 
  #endregion

  #region Lifecycle

  public DataLimits()
  {
    Min = -1f;
    Max = -1f;
  }

  #endregion
}
