/*
 * Stores the settings for a counting detector: a counting polyline, object classes, a ROI mask and
 * object size bounds. MinSize and MaxSize run each value through the inherited 0-to-1 check.
 * CounterLine and Classes are init-only, while Roi has a plain setter and is not set here.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class RcCounterDetectorSettings : DetectorSettings, IRockChipDetectorSettings
{
  #region Fields

  private SizeF _minSize;

  private SizeF _maxSize;

  #endregion

  #region Properties

  public Polyline CounterLine { get; init; }

  public ObjectClassType Classes { get; init; }
  
  public ProcessMask Roi { get; set; }
  
  public SizeF MinSize
  {
    get => _minSize;
    set => _minSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxSize
  {
    get => _maxSize;
    set => _maxSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  #endregion

  #region Lifecycle

  public RcCounterDetectorSettings()
  {
    // The default line has two points, (0, 0.5) and (1, 0.5), which gives a horizontal line at
    // half height spanning the full width. It is built with a collection expression.
    CounterLine = new Polyline
    {
      Points = [
        new PointF(0f, 0.5f),
        new PointF(1f, 0.5f)
      ]
    };
    MinSize = new SizeF(0.05f, 0.05f);
    // The 0.5 maximum is ten times the 0.05 minimum in each dimension.
    MaxSize = new SizeF(0.5f, 0.5f);
    Classes = ObjectClassType.Unclassified;
  }

  #endregion
}
