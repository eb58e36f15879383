using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Activity in areas of the frame; each area has its activity and inactivity alarm times.
/// </summary>
public class ActivityDetectorSettings : BaseActivityDetectorSettings
{
    public ActivityDetectorSettings()
    {
        Areas = Array.Empty<Polygon>();
        AreasActivityAlarmTime = Array.Empty<TimeSpan>();
        AreasInactivityAlarmTime = Array.Empty<TimeSpan>();
        MinObjectSize = new SizeF(0.05f, 0.05f);
        MaxObjectSize = new SizeF(0.5f, 0.5f);
    }
}
