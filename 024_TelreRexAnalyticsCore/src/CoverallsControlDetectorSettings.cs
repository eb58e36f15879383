/*
 * Stores the settings for a coveralls-control detector: human size bounds, a classifier index, a
 * color algorithm, body and leg flags and a color list. Only the two size properties have setters
 * with a check. Everything else is init-only, so it is fixed once object initialization ends.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class CoverallsControlDetectorSettings : DetectorSettings
{
  #region Fields
  
  private SizeF _minHumanSize;

  private SizeF _maxHumanSize;

  #endregion

  #region Properties
  
  public SizeF MinHumanSize
  {
    get => _minHumanSize;
    // Every assignment, including the constructor defaults, goes through the inherited check with
    // bounds 0 and 1. The check sees only one size, so nothing here compares MinHumanSize with
    // MaxHumanSize.
    set => _minHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxHumanSize
  {
    get => _maxHumanSize;
    set => _maxHumanSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  public int Classifier { get; init; }
  
  public ColorAlgorithm Algorithm { get; init; }
  
  public bool ControlBody { get; init; }
  
  public bool ControlLegs { get; init; }
  
  public IReadOnlyList<Color> Colors { get; init; }
  
  #endregion

  #region Lifecycle

  public CoverallsControlDetectorSettings()
  {
    MinHumanSize = new SizeF(0.05f, 0.05f);
    MaxHumanSize = new SizeF(0.1f, 0.1f);
    Algorithm = ColorAlgorithm.Default;
    ControlBody = true;
    ControlLegs = false;
    // Starts as an empty list, never null, so callers can iterate it without a null test.
    Colors = Array.Empty<Color>();
    Classifier = 0;
  }

  #endregion
}
