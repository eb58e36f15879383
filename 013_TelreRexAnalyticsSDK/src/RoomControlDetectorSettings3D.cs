/*
 * Holds 3D room control settings: object and obstacle size ranges, height and count limits, timing
 * values, volume, area and height limits, and pass zones. The four size properties go through
 * CheckMinMaxSizeFFitting with bounds 0 and 1 on each assignment, constructor defaults included.
 * The other properties keep their initializer values until changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class RoomControlDetectorSettings3D : DetectorSettings3D
    {
        private SizeF _minObjectSize;
        private SizeF _maxObjectSize;
        private SizeF _minObstacleSize;
        private SizeF _maxObstacleSize;

        public RoomControlDetectorSettings3D()
        {
            // Property initializers below run before this body, so the checked sizes are the only
            // values the constructor itself sets.
            MinObjectSize = new SizeF(0.1f, 0.2f);
            MaxObjectSize = new SizeF(0.2f, 0.4f);
            MinObstacleSize = new SizeF(0.2f, 0.2f);
            MaxObstacleSize = new SizeF(0.4f, 0.4f);
        }

        public float MinHeight { get; set; } = 0;

        public float MaxHeight { get; set; } = 0;

        public bool ControlMaxObjectCount { get; set; } = true;

        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public int MaxObjectCount { get; set; } = 2;

        public TimeSpan ReactionTime { get; set; } = TimeSpan.Zero;

        public bool ControlPassageway { get; set; } = false;

        public TimeSpan MinimumTime { get; set; } = TimeSpan.FromSeconds(120);

        public SizeF MinObstacleSize
        {
            get => _minObstacleSize;
            set => _minObstacleSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public SizeF MaxObstacleSize
        {
            get => _maxObstacleSize;
            set => _maxObstacleSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        /// <summary>
        /// Each instance gets its own DataLimits objects, so changing one settings object's limits
        /// does not affect another.
        /// </summary>
        public DataLimits TotalVolume { get; set; } = new DataLimits();

        public DataLimits TotalArea { get; set; } = new DataLimits();

        public DataLimits HeightLimit { get; set; } = new DataLimits();

        /// <summary>
        /// Empty by default rather than null, so callers can enumerate it without a null check.
        /// </summary>
        public IReadOnlyList<Polygon> PassZones { get; set; } = Array.Empty<Polygon>();
    }
}
