/*
 * Holds fire-detector settings: only an alarm time, 10 seconds by default, with no range check.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public class FireDetectorSettings : DetectorSettings
    {
        public TimeSpan AlarmTime { get; set; }

        public FireDetectorSettings()
        {
            AlarmTime = TimeSpan.FromSeconds(10.0);
        }
    }
}
