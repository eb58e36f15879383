/*
 * Holds weapon detector settings laid out like the smoke detector ones: a mask, a repeat interval
 * and size limits checked against the range 0 to 1.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class RcWeaponDetectorSettings : DetectorSettings, IRepeatedSettings
    {
        private SizeF _minSize;
        private SizeF _maxSize;

        public RcWeaponDetectorSettings()
        {
            MinSize = new SizeF(0.05f, 0.05f);
            // Both defaults pass through the checking setters, just like values assigned later.
            MaxSize = new SizeF(0.15f, 0.15f);
            EventRepeatSec = 1;
        }

        public bool IsEventRepeat { get; set; }

        public int EventRepeatSec { get; set; }

        public ProcessMask Roi { get; set; }

        public SizeF MinSize
        {
            get => _minSize;
            // The explicit DetectorSettings qualifier calls the same static check that unqualified
            // calls in other settings classes reach through inheritance.
            set => _minSize = DetectorSettings.CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public SizeF MaxSize
        {
            get => _maxSize;
            set => _maxSize = DetectorSettings.CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }
    }
}
