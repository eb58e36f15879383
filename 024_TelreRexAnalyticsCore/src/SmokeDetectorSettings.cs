/*
 * Holds smoke-detector settings: only an alarm time, 10 seconds by default, not range-checked.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public class SmokeDetectorSettings : DetectorSettings
    {
        public TimeSpan AlarmTime { get; set; }

        public SmokeDetectorSettings()
        {
            AlarmTime = TimeSpan.FromSeconds(10.0);
        }
    }
}
