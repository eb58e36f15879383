/*
 * Holds speed-detector settings: a range-checked object-size window, object classes, minimum and
 * maximum speeds each with its own switch, and a direction switch with Center and WrongDirection
 * points.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class SpeedDetectorSettings : DetectorSettings
    {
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
        public ObjectClassType Classes { get; set; }
        public bool DetectMinSpeed { get; set; }
        public bool DetectMaxSpeed { get; set; }
        public float MinSpeed { get; set; }
        public float MaxSpeed { get; set; }
        public bool DetectDirection { get; set; }
        public PointF Center { get; set; }
        public PointF WrongDirection { get; set; }

        public SpeedDetectorSettings()
        {
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.2f, 0.2f);
            Classes = ObjectClassType.Unclassified;
            DetectMaxSpeed = true;
            // MinSpeed and MaxSpeed have no range check. DetectMinSpeed and MinSpeed are left at
            // false and 0, so only the maximum switch starts on, at 5.0.
            MaxSpeed = 5.0f;
            DetectDirection = false;
            // PointF.Empty is (0, 0), so both points start at the origin.
            Center = PointF.Empty;
            WrongDirection = PointF.Empty;
        }
    }
}
