/*
 * Holds removed-object detector settings: a minimum time and a range-checked object-size window,
 * with the same time and size defaults as ObjectLeftDetectorSettings but no object type.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class ObjectRemovedDetectorSettings : DetectorSettings
    {
        public TimeSpan MinimumTime { get; set; }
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

        public ObjectRemovedDetectorSettings()
        {
            MinimumTime = TimeSpan.FromSeconds(10.0);
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
        }
    }
}
