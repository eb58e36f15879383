/*
 * Holds settings for a class-based counter detector: object size bounds checked when assigned, a
 * two-second default reaction time and per-class limits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class ClassCounterDetectorSettings : DetectorSettings
    {
        /// <summary>
        /// These field initializers store the defaults directly, so they skip
        /// CheckMinMaxSizeFFitting; only later assignments through the properties are checked.
        /// </summary>
        private SizeF _minObjectSize = new(0.1f, 0.1f);
        private SizeF _maxObjectSize = new(0.4f, 0.4f);

        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }

        public TimeSpan ReactionTime { get; set; } = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Defaults to a single limit for humans built from a new DataLimits.
        /// </summary>
        public IReadOnlyList<ClassLimit> Limits { get; set; } = new []{new ClassLimit(ObjectClassType.Human, new DataLimits())};
    }
}
