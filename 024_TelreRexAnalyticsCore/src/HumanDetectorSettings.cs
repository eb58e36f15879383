/*
 * Holds human-detector settings: a range-checked size window and a classifier number. Default
 * sizes are 0.08 by 0.2 up to 0.12 by 0.8, narrow and tall, with width first as in SizeF.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class HumanDetectorSettings : DetectorSettings
    {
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
        public int Classifier { get; set; }

        public HumanDetectorSettings()
        {
            MinHumanSize = new SizeF(0.08f, 0.2f);
            MaxHumanSize = new SizeF(0.12f, 0.8f);
            Classifier = 0;
        }
    }
}
