/*
 * Holds settings for code detection: a size window, a classifier number and a threshold, with the
 * sizes and threshold range-checked to 0..1 by the base helpers. QRDetectorSettings builds on it
 * with target-object sizes and unrecognized-time settings; its constructor runs the base defaults
 * first, then assigns its own.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class CodeDetectorSettings : DetectorSettings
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
        public int Classifier { get; set; }
        private float _threshold;
        public float Threshold
        {
            get => _threshold;
            // A threshold outside 0..1 throws ArgumentException and leaves the previous value in
            // place; 0 and 1 themselves are accepted.
            set => _threshold = CheckMinMaxFloatFitting(value);
        }

        public CodeDetectorSettings()
        {
            MinSize = new SizeF(0.05f, 0.05f);
            MaxSize = new SizeF(0.1f, 0.1f);
            Classifier = 0;
            Threshold = 0.5f;
        }
    }

    /// <summary>
    /// Inherits all code-detector defaults and adds the objects that carry the codes and the
    /// alarm for a code that stays unrecognized.
    /// </summary>
    public class QRDetectorSettings : CodeDetectorSettings
    {
        /// <summary>
        /// Targets and DetectUnrecognized are not set in the constructor, so they start as the
        /// enum's zero value and false.
        /// </summary>
        public ObjectClassType Targets { get; set; }
        private SizeF _minTargetSize;
        public SizeF MinTargetSize
        {
            get => _minTargetSize;
            set => _minTargetSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxTargetSize;
        public SizeF MaxTargetSize
        {
            get => _maxTargetSize;
            set => _maxTargetSize = CheckMinMaxSizeFFitting(value);
        }
        public bool DetectUnrecognized { get; set; }
        public TimeSpan UnrecognizedTime { get; set; }

        public QRDetectorSettings() : base()
        {
            MinTargetSize = new SizeF(0.2f, 0.2f);
            MaxTargetSize = new SizeF(0.4f, 0.4f);
            UnrecognizedTime = TimeSpan.FromSeconds(1);
        }
    }
}
