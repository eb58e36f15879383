/*
 * Holds settings for three control detectors: room object-count and passageway checks, personal
 * face-mask checks, and a timed zone check on faces and people. Each constructor sets its defaults
 * after the base constructor has set Engine and Sensitivity. Every size property goes through the
 * base 0..1 check per dimension, so a default outside that range would throw at construction.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class RoomControlDetectorSettings : DetectorSettings
    {
        public bool ControlMaxObjectCount { get; set; }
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
        /// <summary>
        /// MaxObjectCount is a plain int with no range check, so zero or negative values are stored
        /// as given.
        /// </summary>
        public int MaxObjectCount { get; set; }
        public bool ControlPassageway { get; set; }
        private SizeF _minObstacleSize;
        public SizeF MinObstacleSize
        {
            get => _minObstacleSize;
            set => _minObstacleSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxObstacleSize;
        public SizeF MaxObstacleSize
        {
            get => _maxObstacleSize;
            set => _maxObstacleSize = CheckMinMaxSizeFFitting(value);
        }
        public TimeSpan MinimumTime { get; set; }

        public RoomControlDetectorSettings()
        {
            ControlMaxObjectCount = true;
            // The default object window is taller than wide: 0.1 by 0.2 up to 0.2 by 0.4, width
            // first as SizeF takes it.
            MinObjectSize = new SizeF(0.1f, 0.2f);
            MaxObjectSize = new SizeF(0.2f, 0.4f);
            MaxObjectCount = 2;
            ControlPassageway = false;
            MinimumTime = TimeSpan.FromSeconds(120.0);
            MinObstacleSize = new SizeF(0.2f, 0.2f);
            MaxObstacleSize = new SizeF(0.4f, 0.4f);
        }
    }

    public class PersonalControlDetectorSettings : DetectorSettings
    {
        public bool ControlFaceMask { get; set; }
        private SizeF _minFaceSize;
        public SizeF MinFaceSize
        {
            get => _minFaceSize;
            set => _minFaceSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxFaceSize;
        public SizeF MaxFaceSize
        {
            get => _maxFaceSize;
            set => _maxFaceSize = CheckMinMaxSizeFFitting(value);
        }

        public PersonalControlDetectorSettings()
        {
            ControlFaceMask = true;
            MinFaceSize = new SizeF(0.05f, 0.05f);
            MaxFaceSize = new SizeF(0.12f, 0.12f);
        }
    }

    public class ZoneControlDetectorSettings : DetectorSettings
    {
        /// <summary>
        /// Zone starts as a polygon with no points rather than null, so code reading Zone.Points
        /// gets an empty array until a zone is assigned.
        /// </summary>
        public Polygon Zone { get; set; }
        /// <summary>
        /// StartTime and WorkTime are unchecked TimeSpans; the defaults are 30 s and 300 s (five
        /// minutes).
        /// </summary>
        public TimeSpan StartTime { get; set; }
        public TimeSpan WorkTime { get; set; }
        public bool ControlFace { get; set; }
        private SizeF _minFaceSize;
        public SizeF MinFaceSize
        {
            get => _minFaceSize;
            set => _minFaceSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxFaceSize;
        public SizeF MaxFaceSize
        {
            get => _maxFaceSize;
            set => _maxFaceSize = CheckMinMaxSizeFFitting(value);
        }
        public bool ControlHuman { get; set; }
        private SizeF _minHumanSize;
        public SizeF MinHumanSize
        {
            get => _minHumanSize;
            set => _minHumanSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxHumanSize;
        public SizeF MaxHumanSize
        {
            get => _maxHumanSize;
            set => _maxHumanSize = CheckMinMaxSizeFFitting(value);
        }

        public ZoneControlDetectorSettings()
        {
            Zone = new Polygon() { Points = Array.Empty<PointF>() };
            StartTime = TimeSpan.FromSeconds(30.0);
            WorkTime = TimeSpan.FromSeconds(300.0);
            ControlFace = true;
            // Face sizes 0.05 to 0.12 are the same defaults PersonalControlDetectorSettings uses.
            MinFaceSize = new SizeF(0.05f, 0.05f);
            MaxFaceSize = new SizeF(0.12f, 0.12f);
            ControlHuman = false;
            // Human sizes match the HumanDetectorSettings defaults, 0.08 by 0.2 up to 0.12 by 0.8,
            // while ControlHuman starts false and ControlFace true.
            MinHumanSize = new SizeF(0.08f, 0.2f);
            MaxHumanSize = new SizeF(0.12f, 0.8f);
        }
    }
}
