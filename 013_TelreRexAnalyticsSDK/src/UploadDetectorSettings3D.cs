/*
 * Adds init-only height limits, both 0 by default, and a three-second reaction time to the
 * inherited 3D size settings.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    public class UploadDetectorSettings3D: DetectorSizeSettings3D
    {
        public float MinHeight { get; init; } = 0;

        public float MaxHeight { get; init; } = 0;

        public TimeSpan ReactionTime { get; init; } = TimeSpan.FromSeconds(3);
    }
}
