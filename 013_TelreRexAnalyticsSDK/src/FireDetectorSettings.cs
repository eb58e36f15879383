/*
 * Holds the fire detector's alarm time, which defaults to ten seconds.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    public class FireDetectorSettings : DetectorSettings
    {
        public FireDetectorSettings()
        {
            AlarmTime = TimeSpan.FromSeconds(10);
        }
        public TimeSpan AlarmTime { get; set; }
    }
}
