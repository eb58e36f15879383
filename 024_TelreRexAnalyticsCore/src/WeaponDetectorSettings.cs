/*
 * Stores the settings for a weapon detector: size bounds, a classifier index and a threshold. The
 * sizes and the threshold pass every value through the inherited 0-to-1 checks.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class WeaponDetectorSettings : DetectorSettings
{
  #region Fields

  private SizeF _minSize;

  private SizeF _maxSize;

  private float _threshold;

  #endregion
  
  #region Properties
  
  public SizeF MinSize
  {
    get => _minSize;
    // Setters are public, so the size can change after construction; each new value is checked
    // again.
    set => _minSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxSize
  {
    get => _maxSize;
    set => _maxSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  public int Classifier { get; init; }

  public float Threshold
  {
    get => _threshold;
    set => _threshold = CheckMinMaxFloatFitting(value, 0f, 1f);
  }
  
  #endregion

  #region Lifecycle

  public WeaponDetectorSettings()
  {
    MinSize = new SizeF(0.05f, 0.05f);
    MaxSize = new SizeF(0.15f, 0.15f);
    Classifier = 0;
    // The threshold starts at 0.5, the midpoint of its allowed range.
    Threshold = 0.5f;
  }

  #endregion
}
