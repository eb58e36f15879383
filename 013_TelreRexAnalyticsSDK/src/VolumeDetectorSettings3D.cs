/*
 * 3D volume detection settings. They add height bounds, a reaction time, and limits on total
 * volume, total area and height to the inherited size and depth settings.
 */
using System;

namespace TelreRex.Analytics.SDK;

public class VolumeDetectorSettings3D : DetectorSizeSettings3D
{
    public float MinHeight { get; set; }

    public float MaxHeight { get; set; }

    public TimeSpan ReactionTime { get; set; }

    public DataLimits TotalVolume { get; set; }

    public DataLimits TotalArea { get; set; }

    public DataLimits HeightLimit { get; set; }

    public VolumeDetectorSettings3D()
    {
        MinHeight = 0f;
        MaxHeight = 0f;
        // The reaction time defaults to three seconds. Each limit gets its own new DataLimits
        // instance, so separate settings objects do not share one.
        ReactionTime = TimeSpan.FromSeconds(3.0);
        TotalVolume = new DataLimits();
        TotalArea = new DataLimits();
        HeightLimit = new DataLimits();
    }
}
