/*
 * Holds smoking-control settings: a range-checked face-size window and three switches for faces,
 * profiles and hands. Defaults use faces 0.05 to 0.12 per side, with only UseFaces on.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class SmokingControlDetectorSettings : DetectorSettings
    {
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
        public bool UseFaces { get; set; }
        public bool UseProfiles { get; set; }
        public bool UseHands { get; set; }

        public SmokingControlDetectorSettings()
        {
            MinFaceSize = new SizeF(0.05f, 0.05f);
            MaxFaceSize = new SizeF(0.12f, 0.12f);
            UseFaces = true;
            UseProfiles = false;
            UseHands = false;
        }
    }
}
