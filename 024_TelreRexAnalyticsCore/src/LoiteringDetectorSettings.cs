/*
 * Stores the settings for a loitering detector: human size bounds, a two-second reaction time by
 * default, and a list of polygon areas.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class LoiteringDetectorSettings : DetectorSettings
{
  #region Fields
  
  private SizeF _minHumanSize;

  private SizeF _maxHumanSize;

  #endregion
  
  #region Properties
  
  public SizeF MinHumanSize
  {
    get => _minHumanSize;
    // Runs the value through the inherited 0-to-1 check. The default heights, 0.1 minimum and 0.4
    // maximum, are double the widths.
    set => _minHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxHumanSize
  {
    get => _maxHumanSize;
    set => _maxHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  public TimeSpan ReactionTime { get; init; }
  
  public IReadOnlyList<Polygon> Areas { get; init; }
  
  #endregion

  #region Lifecycle

  public LoiteringDetectorSettings()
  {
    MinHumanSize = new SizeF(0.05f, 0.1f);
    MaxHumanSize = new SizeF(0.2f, 0.4f);
    ReactionTime = TimeSpan.FromSeconds(2.0);
    // Areas starts empty rather than null.
    Areas = Array.Empty<Polygon>();
  }

  #endregion
}
