/*
 * Stores the settings for a protective-equipment detector: human size bounds, a threshold, a
 * reaction time, a color flag and the Equipments value. The size and threshold setters pass each
 * value through the inherited 0-to-1 checks; the remaining properties are init-only.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class ProtectiveEquipmentDetectorSettings : DetectorSettings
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

  public float Threshold
  {
    get => _threshold;
    set => _threshold = CheckMinMaxFloatFitting(value, 0f, 1f);
  }

  public TimeSpan ReactionTime { get; init; }

  public bool UseColor { get; init; }

  public ProtectiveEquipment Equipments { get; init; }
  
  #endregion

  #region Lifecycle

  public ProtectiveEquipmentDetectorSettings()
  {
    // Classifier is not assigned, so it stays 0. The half-second ReactionTime is the shortest
    // default among these detectors.
    MinHumanSize = new SizeF(0.05f, 0.1f);
    MaxHumanSize = new SizeF(0.2f, 0.4f);
    Threshold = 0.5f;
    ReactionTime = TimeSpan.FromSeconds(0.5);
    UseColor = false;
    // Starts as NoEquipment, so callers must supply a value through an initializer.
    Equipments = ProtectiveEquipment.NoEquipment;
  }

  #endregion
}
