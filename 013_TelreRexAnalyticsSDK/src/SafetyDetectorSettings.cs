/*
 * Holds safety detector settings for human size limits, watched body parts, reaction time, motion
 * use and two lists of zones, all given defaults in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class SafetyDetectorSettings : DetectorSettings
    {
        private SizeF _minHumanSize;

        private SizeF _maxHumanSize;

        public SafetyDetectorSettings()
        {
            // Setting the sizes through the properties runs them through CheckMinMaxSizeFFitting
            // with bounds 0 and 1, the same as any later assignment.
            MinHumanSize = new SizeF(0.05f, 0.1f);
            MaxHumanSize = new SizeF(0.2f, 0.4f);
            Parts = BodyPart.Body;
            ReactionTime = TimeSpan.FromSeconds(2);
            UseMotion = true;
            // Both zone lists start empty rather than null, so they can be enumerated right away.
            SafetyZones = Array.Empty<Polygon>();
            MotionZones = Array.Empty<Polygon>();
        }

        public SizeF MinHumanSize
        {
            get => _minHumanSize;
            set => _minHumanSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public SizeF MaxHumanSize
        {
            get => _maxHumanSize;
            set => _maxHumanSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public BodyPart Parts { get; set; }

        public TimeSpan ReactionTime { get; set; }

        public bool UseMotion { get; set; }

        public IReadOnlyList<Polygon> SafetyZones { get; set; }

        public IReadOnlyList<Polygon> MotionZones { get; set; }
    }
}
