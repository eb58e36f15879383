/*
 * Holds face-detector settings: a face-size window whose widths and heights the base check keeps
 * within 0..1, and a classifier number. The defaults are 0.05 to 0.1 per side with classifier 0.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class FaceDetectorSettings : DetectorSettings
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
        public int Classifier { get; set; }

        public FaceDetectorSettings()
        {
            MinFaceSize = new SizeF(0.05f, 0.05f);
            MaxFaceSize = new SizeF(0.1f, 0.1f);
            Classifier = 0;
        }
    }
}
