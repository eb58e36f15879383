/*
 * Holds hidden-face detector settings: an area polygon, two range-checked size windows, one for
 * objects and one for faces, and a minimum hiding time. The area starts with an empty point array
 * rather than null.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class HiddenFaceDetectorSettings : DetectorSettings
    {
        public Polygon Area { get; set; }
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
        public TimeSpan MinHidingTime { get; set; }

        public HiddenFaceDetectorSettings()
        {
            Area = new Polygon() { Points = Array.Empty<PointF>() };
            MinObjectSize = new SizeF(0.1f, 0.1f);
            MaxObjectSize = new SizeF(0.4f, 0.4f);
            // The default face window 0.1 to 0.15 lies inside the object window 0.1 to 0.4, but
            // the setters check each size alone, so later changes can move one outside the other.
            MinFaceSize = new SizeF(0.1f, 0.1f);
            MaxFaceSize = new SizeF(0.15f, 0.15f);
            MinHidingTime = TimeSpan.FromSeconds(2.0);
        }
    }
}
