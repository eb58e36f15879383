using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Room control: how many people may stay, and obstacles in the passage.
/// </summary>
public class RoomControlDetectorSettings : DetectorSettings
{
    private SizeF _minObjectSize;
    private SizeF _maxObjectSize;
    private SizeF _minObstacleSize;
    private SizeF _maxObstacleSize;

    public bool ControlMaxObjectCount { get; set; } = true;

    public int MaxObjectCount { get; set; } = 2;

    public bool ControlPassageway { get; set; }

    public TimeSpan MinimumTime { get; set; } = TimeSpan.FromSeconds(120.0);

    public TimeSpan ReactionTime { get; set; }

    public SizeF MinObjectSize
    {
        get => _minObjectSize;
        set => _minObjectSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MaxObjectSize
    {
        get => _maxObjectSize;
        set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MinObstacleSize
    {
        get => _minObstacleSize;
        set => _minObstacleSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MaxObstacleSize
    {
        get => _maxObstacleSize;
        set => _maxObstacleSize = CheckMinMaxSizeFFitting(value);
    }

    public RoomControlDetectorSettings()
    {
        MinObjectSize = new SizeF(0.1f, 0.2f);
        MaxObjectSize = new SizeF(0.2f, 0.4f);
        MinObstacleSize = new SizeF(0.2f, 0.2f);
        MaxObstacleSize = new SizeF(0.4f, 0.4f);
    }
}
