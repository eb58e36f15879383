/*
 * Stores the settings for a pose detector: human size bounds, a Poses value, a threshold, a
 * reaction time and a classifier index. The size and threshold setters run every value, defaults
 * included, through the inherited 0-to-1 checks.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class PoseDetectorSettings : DetectorSettings
{
  #region Fields

  private SizeF _minHumanSize;

  private SizeF _maxHumanSize;

  private float _threshold;

  #endregion
  
  #region Properties

  public int Classifier { get; init; }
  
  public SizeF MinHumanSize
  {
    get => _minHumanSize;
    set => _minHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxHumanSize
  {
    get => _maxHumanSize;
    set => _maxHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  /// <summary>
  /// Defaults to PersonPose.Lying and is init-only.
  /// </summary>
  public PersonPose Poses { get; init; }

  public float Threshold
  {
    get => _threshold;
    // Passes each value through CheckMinMaxFloatFitting with bounds 0 and 1 before storing it.
    set => _threshold = CheckMinMaxFloatFitting(value, 0f, 1f);
  }
  
  public TimeSpan ReactionTime { get; init; }

  #endregion

  #region Lifecycle

  public PoseDetectorSettings()
  {
    MinHumanSize = new SizeF(0.05f, 0.1f);
    MaxHumanSize = new SizeF(0.2f, 0.4f);
    Poses = PersonPose.Lying;
    Threshold = 0.5f;
    // A three-second default, longer than the items detector's one second.
    ReactionTime = TimeSpan.FromSeconds(3.0);
    Classifier = 0;
  }

  #endregion
}
