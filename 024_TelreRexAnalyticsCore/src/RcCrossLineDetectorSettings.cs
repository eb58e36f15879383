/*
 * Stores the settings for a line-crossing detector: a list of polylines, cross and trespass modes,
 * a stay time, object classes, a ROI mask and size bounds. MinSize and MaxSize take the inherited
 * 0-to-1 check. Roi is settable after construction; the other non-size properties are init-only.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class RcCrossLineDetectorSettings : DetectorSettings, IRockChipDetectorSettings
{
  #region Fields

  private SizeF _minSize;

  private SizeF _maxSize;

  #endregion

  #region Properties

  public IReadOnlyList<Polyline> Lines { get; init; }

  public CrossType Cross { get; init; }

  public TrespassType Trespass { get; init; }

  public TimeSpan StayTime { get; init; }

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

  public RcCrossLineDetectorSettings()
  {
    // Lines starts empty, not null, so no line exists until one is supplied through an
    // initializer.
    Lines = Array.Empty<Polyline>();
    MinSize = new SizeF(0.05f, 0.05f);
    MaxSize = new SizeF(0.5f, 0.5f);
    Cross = CrossType.Default;
    Trespass = TrespassType.Default;
    // StayTime starts at zero, and Classes at Unclassified.
    StayTime = TimeSpan.Zero;
    Classes = ObjectClassType.Unclassified;
  }

  #endregion
}
