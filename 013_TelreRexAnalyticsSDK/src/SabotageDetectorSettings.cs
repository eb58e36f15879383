/*
 * Sabotage detector settings that select which sabotage kinds to watch and how long to wait before
 * reacting.
 */
using System;

namespace TelreRex.Analytics.SDK;

public class SabotageDetectorSettings : DetectorSettings
{
    public SabotageKind Kind { get; set; }
        
    public TimeSpan ReactionTime { get; set; }

    public SabotageDetectorSettings()
    {
        // The kinds are combined with bitwise OR, so all three listed kinds are enabled by
        // default, with a four-second reaction time.
        Kind = SabotageKind.Flash | SabotageKind.Dark | SabotageKind.Unfocus;
        ReactionTime = TimeSpan.FromSeconds(4);
    }
}
