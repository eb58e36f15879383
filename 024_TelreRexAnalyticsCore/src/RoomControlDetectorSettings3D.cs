/*
 * Stores the settings for a 3D room-control detector. It has two groups: object size bounds with a
 * count limit and reaction time, and passageway obstacle sizes with volume, area and height
 * limits, a minimum time and pass zones. The four size properties send every value, defaults
 * included, through the inherited 0-to-1 check. All other properties are init-only. The base 3D
 * constructor runs first, so the Engine name and depth bounds are already set when this
 * constructor begins.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class RoomControlDetectorSettings3D : DetectorSettings3D
{
  #region Fields
  
  private SizeF _minObjectSize;

  private SizeF _maxObjectSize;

  private SizeF _minObstacleSize;
  
  private SizeF _maxObstacleSize;
  #endregion
  
  #region Properties

  /// <summary>
  /// Both height bounds default to 0.
  /// </summary>
  public float MinHeight { get; init; }

  public float MaxHeight { get; init; }
  
  /// <summary>
  /// This flag defaults to true, with a MaxObjectCount of 2.
  /// </summary>
  public bool ControlMaxObjectCount { get; init; }

  // Human Control
  public SizeF MinObjectSize
  {
    get => _minObjectSize;
    // Checked against 0 to 1; the defaults are 0.1 by 0.2 for the minimum and 0.2 by 0.4 for the
    // maximum.
    set => _minObjectSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }

  public SizeF MaxObjectSize
  {
    get => _maxObjectSize;
    set => _maxObjectSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  public int MaxObjectCount { get; init; }
  
  public TimeSpan ReactionTime { get; init; }
  
  // PassageWay Info
  public bool ControlPassageway { get; init; }

  public SizeF MinObstacleSize
  {
    get => _minObstacleSize;
    // Obstacle bounds default to 0.2 and 0.4 in both dimensions, each checked against 0 to 1.
    set => _minObstacleSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  public SizeF MaxObstacleSize
  {
    get => _maxObstacleSize;
    set => _maxObstacleSize = CheckMinMaxSizeFFitting(value, 0f, 1f);
  }
  
  /// <summary>
  /// Each DataLimits gets its own instance in the constructor, so changing one never affects the
  /// others.
  /// </summary>
  public DataLimits TotalVolume { get; init; }

  public DataLimits TotalArea { get; init; }

  public DataLimits HeightLimit { get; init; }
  
  public TimeSpan MinimumTime { get; init; }

  public IReadOnlyList<Polygon> PassZones { get; init; }
  #endregion

  #region Lifecycle

  public RoomControlDetectorSettings3D()
  {
    MinHeight = 0f;
    MaxHeight = 0f;
    ControlMaxObjectCount = true;
    MinObjectSize = new SizeF(0.1f, 0.2f);
    MaxObjectSize = new SizeF(0.2f, 0.4f);
    MaxObjectCount = 2;
    ReactionTime = TimeSpan.Zero;
    ControlPassageway = false;
    // Defaults to 120 seconds, while ReactionTime defaults to zero.
    MinimumTime = TimeSpan.FromSeconds(120);
    MinObstacleSize = new SizeF(0.2f, 0.2f);
    MaxObstacleSize = new SizeF(0.4f, 0.4f);
    TotalVolume = new DataLimits();
    TotalArea = new DataLimits();
    HeightLimit = new DataLimits();
    // PassZones starts empty rather than null.
    PassZones = Array.Empty<Polygon>();
  }

  #endregion
}
