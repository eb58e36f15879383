/*
 * Stores the settings for a fire detector: event-repeat options, a ROI mask and checked size
 * bounds, with defaults of 0.05 and 0.15 per dimension.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class RcFireDetectorSettings : DetectorSettings, IRepeatedSettings, IRockChipDetectorSettings
{
  #region Fields

  private SizeF _minSize;

  private SizeF _maxSize;

  #endregion

  #region Properties

  /// <summary>
  /// Not assigned in the constructor, so it starts false, while EventRepeatSec starts at 1.
  /// </summary>
  public bool IsEventRepeat { get; set; }

  public int EventRepeatSec { get; set; }
  
  public ProcessMask Roi { get; set; }
  
  public SizeF MinSize
  {
    get => _minSize;
    // Checked against 0 to 1 on every assignment.
    set => _minSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxSize
  {
    get => _maxSize;
    set => _maxSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  #endregion
  
  #region Lifecycle

  public RcFireDetectorSettings()
  {
    EventRepeatSec =1;
    MinSize = new SizeF(0.05f, 0.05f);
    MaxSize = new SizeF(0.15f, 0.15f);
  }
  #endregion
}
