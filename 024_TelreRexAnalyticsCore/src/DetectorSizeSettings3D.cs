/*
 * Adds init-only size bounds to the 3D settings. Unlike the 2D detector sizes, these take no range
 * check.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class DetectorSizeSettings3D : DetectorSettings3D
{
  #region Properties

  public SizeF MinSize { get; init; }

  public SizeF MaxSize { get; init; }
  
  #endregion
  
  #region Lifecycle
  
  public DetectorSizeSettings3D()
  {
    // Both dimensions default to 0.05 for the minimum and 0.25 for the maximum. The upload and
    // volume settings inherit these defaults.
    MinSize = new SizeF(0.05f, 0.05f);
    MaxSize = new SizeF(0.25f, 0.25f);
  }

  #endregion
}
