/*
 * Defines ClassLimit, which pairs an object class with DataLimits, and counter settings that hold
 * a list of these limits alongside checked object sizes, a reaction time and a classifier index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.Core;

/// <summary>
/// ClassLimit has no constructor, so Limit stays null unless an initializer sets it.
/// </summary>
public class ClassLimit
{
  #region Properties
  
  public ObjectClassType ClassType { get; init; }
  
  public DataLimits Limit { get; init; }
  
  #endregion
}
  
public class ClassCounterDetectorSettings : DetectorSettings
{
  #region Fields

  private SizeF _minObjectSize;

  private SizeF _maxObjectSize;

  #endregion

  #region Properties
  
  public SizeF MinObjectSize
  {
    get => _minObjectSize;
    // Each value goes through the inherited 0-to-1 check. The defaults are 0.1 for the minimum and
    // 0.4 for the maximum in both dimensions.
    set => _minObjectSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxObjectSize
  {
    get => _maxObjectSize;
    set => _maxObjectSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  public TimeSpan ReactionTime { get; init; }
  
  public IReadOnlyList<ClassLimit> Limits { get; init; }

  public int Classifier { get; init; }

  #endregion

  #region Lifecycle

  public ClassCounterDetectorSettings()
  {
    MinObjectSize = new SizeF(0.1f, 0.1f);
    MaxObjectSize = new SizeF(0.4f, 0.4f);
    ReactionTime = TimeSpan.FromSeconds(2.0);
    // Limits starts empty rather than null.
    Limits = Array.Empty<ClassLimit>();
    Classifier = 0;
  }

  #endregion
}
