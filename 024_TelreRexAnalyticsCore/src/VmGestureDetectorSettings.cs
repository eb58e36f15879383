/*
 * Defines GestureReaction, which maps a PersonGesture to a ReactionKind, and gesture detector
 * settings. The settings hold a list of those mappings with checked human sizes, a threshold, a
 * reaction time and a classifier index. The size and threshold setters pass each value, the
 * constructor defaults included, through the inherited 0-to-1 checks.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.Core;

/// <summary>
/// Both properties are init-only and have no defaults.
/// </summary>
public class GestureReaction
{
  #region Properties
  
  public PersonGesture Gesture { get; init; }
  
  public ReactionKind Reaction { get; init; }
  
  #endregion
}
  
public class GestureDetectorSettings : DetectorSettings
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
    // Checked against 0 to 1; it defaults to 0.5.
    set => _threshold = CheckMinMaxFloatFitting(value, 0f, 1f);
  }

  public TimeSpan ReactionTime { get; init; }

  public IReadOnlyList<GestureReaction> Reactions { get; init; }
  
  #endregion

  #region Lifecycle

  public GestureDetectorSettings()
  {
    MinHumanSize = new SizeF(0.05f, 0.1f);
    MaxHumanSize = new SizeF(0.2f, 0.4f);
    Threshold = 0.5f;
    ReactionTime = TimeSpan.FromSeconds(3.0);
    // Reactions starts empty, so no gesture maps to a reaction until a list is given.
    Reactions = Array.Empty<GestureReaction>();
    Classifier = 0;
  }

  #endregion
}
