/*
 * Holds left-object detector settings: a minimum time, a range-checked object-size window and an
 * object type. Defaults are 10 seconds, 0.05 to 0.5 per side and EmergedObjectType.Default;
 * MinimumTime itself is not range-checked.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class ObjectLeftDetectorSettings : DetectorSettings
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
        public EmergedObjectType ObjectType { get; set; }

        public ObjectLeftDetectorSettings()
        {
            MinimumTime = TimeSpan.FromSeconds(10.0);
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
            ObjectType = EmergedObjectType.Default;
        }
    }
}
