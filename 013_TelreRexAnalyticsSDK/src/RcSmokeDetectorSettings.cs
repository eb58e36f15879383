/*
 * Holds smoke detector settings with a region mask, a repeat interval, and minimum and maximum
 * sizes that are range-checked on every assignment.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class RcSmokeDetectorSettings : DetectorSettings, IRepeatedSettings
    {
        private SizeF _minSize;
        private SizeF _maxSize;

        public RcSmokeDetectorSettings()
        {
            // The defaults go through the property setters, so they pass the same
            // CheckMinMaxSizeFFitting check with bounds 0 and 1 as later assignments.
            MinSize = new SizeF(0.05f, 0.05f);
            MaxSize = new SizeF(0.15f, 0.15f);
            EventRepeatSec = 1;
        }

        public bool IsEventRepeat { get; set; }

        public int EventRepeatSec { get; set; }

        public ProcessMask Roi { get; set; }

        public SizeF MinSize
        {
            get => _minSize;
            set => _minSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public SizeF MaxSize
        {
            get => _maxSize;
            set => _maxSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }
    }
}
