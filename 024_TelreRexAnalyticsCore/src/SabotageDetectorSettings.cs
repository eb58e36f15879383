/*
 * Holds sabotage-detector settings: a kind value built by OR-ing Flash, Dark and Unfocus, and a
 * reaction time of 10 seconds by default.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public class SabotageDetectorSettings : DetectorSettings
    {
        public SabotageKind Kind { get; set; }
        public TimeSpan ReactionTime { get; set; }

        public SabotageDetectorSettings()
        {
            Kind = SabotageKind.Flash | SabotageKind.Dark | SabotageKind.Unfocus;
            ReactionTime = TimeSpan.FromSeconds(10.0);
        }
    }
}
