/*
 * Holds object-class detector settings: a range-checked size window, object classes, a classifier
 * number and a threshold held to 0..1. The constructor assigns sizes and the threshold through
 * their setters, so an out-of-range default would throw at construction.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class ObjectClassDetectorSettings : DetectorSettings
    {
        private SizeF _minSize;
        public SizeF MinSize
        {
            get => _minSize;
            set => _minSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxSize;
        public SizeF MaxSize
        {
            get => _maxSize;
            set => _maxSize = CheckMinMaxSizeFFitting(value);
        }
        public ObjectClassType Classes { get; set; }
        public int Classifier { get; set; }
        private float _threshold;
        public float Threshold
        {
            get => _threshold;
            set => _threshold = CheckMinMaxFloatFitting(value);
        }

        public ObjectClassDetectorSettings()
        {
            MinSize = new SizeF(0.05f, 0.05f);
            MaxSize = new SizeF(0.15f, 0.15f);
            Classifier = 0;
            Threshold = 0.5f;
            Classes = ObjectClassType.Unclassified;
        }
    }
}
