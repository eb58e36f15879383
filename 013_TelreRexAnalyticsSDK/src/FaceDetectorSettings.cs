/*
 * Holds face size bounds for a face detector. The constructor sets both through the properties, so
 * the defaults of 0.05 and 0.5 also pass through CheckMinMaxSizeFFitting.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class FaceDetectorSettings : DetectorSettings
    {
        private SizeF _minFaceSize;
        private SizeF _maxFaceSize;

        public FaceDetectorSettings()
        {
            MinFaceSize = new SizeF(0.05f, 0.05f);
            MaxFaceSize = new SizeF(0.5f, 0.5f);
        }

        public SizeF MinFaceSize
        {
            get => _minFaceSize;
            set => _minFaceSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxFaceSize {
            get => _maxFaceSize;
            set => _maxFaceSize = CheckMinMaxSizeFFitting(value);
        }
    }
}
