/*
 * Holds settings for an activity detector: polygon areas, per-area alarm times, an object-size
 * window and a stored interval, with defaults set in the constructor. The size setters go through
 * the base range check, so each width and height must lie in 0..1 or the setter throws.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class BaseActivityDetectorSettings : DetectorSettings
    {
        public IReadOnlyList<Polygon> Areas { get; set; }
        /// <summary>
        /// Nothing here ties the lengths of the two time lists to Areas; all three start as empty
        /// arrays rather than null.
        /// </summary>
        public IReadOnlyList<TimeSpan> AreasInactivityAlarmTime { get; set; }
        public IReadOnlyList<TimeSpan> AreasActivityAlarmTime { get; set; }
        private SizeF _minObjectSize;
        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxObjectSize;
        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }
        public TimeSpan StoredInterval { get; set; }

        public BaseActivityDetectorSettings()
        {
            Areas = Array.Empty<Polygon>();
            AreasInactivityAlarmTime = Array.Empty<TimeSpan>();
            AreasActivityAlarmTime = Array.Empty<TimeSpan>();
            StoredInterval = TimeSpan.FromMinutes(1.0);
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }
}
