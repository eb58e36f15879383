/*
 * Smoke detector settings with a single alarm time, which defaults to ten seconds.
 */
using System;

namespace TelreRex.Analytics.SDK;

public class SmokeDetectorSettings : DetectorSettings
{
    public TimeSpan AlarmTime { get; set; }

    public SmokeDetectorSettings()
    {
        AlarmTime = TimeSpan.FromSeconds(10f);
    }
}
