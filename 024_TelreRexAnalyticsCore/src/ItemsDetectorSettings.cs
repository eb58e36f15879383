/*
 * Stores the settings for an items detector: human size bounds, a confidence-style threshold, a
 * reaction delay, a classifier index and the Items value.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class ItemsDetectorSettings : DetectorSettings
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
    // Each assignment passes through CheckMinMaxSizeFFitting with bounds 0 and 1. Because this is
    // a plain setter, the value can still change after construction.
    set => _minHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxHumanSize
  {
    get => _maxHumanSize;
    set => _maxHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public float Threshold
  {
    get => _threshold;
    // Every assignment, including the 0.5 default, is checked against the range 0 to 1.
    set => _threshold = CheckMinMaxFloatFitting(value, 0f, 1f);
  }

  public TimeSpan ReactionTime { get; init; }

  public Item Items { get; init; }
  
  #endregion

  #region Lifecycle

  /// <summary>
  /// Classifier is not assigned here, so it keeps the int default of 0. Items starts as
  /// Item.NoItem.
  /// </summary>
  public ItemsDetectorSettings()
  {
    MinHumanSize = new SizeF(0.05f, 0.1f);
    MaxHumanSize = new SizeF(0.2f, 0.4f);
    Threshold = 0.5f;
    ReactionTime = TimeSpan.FromSeconds(1.0);
    Items = Item.NoItem;
  }

  #endregion
}
