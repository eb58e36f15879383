/*
 * Adds number recognition options to detector settings, passing height, threshold and ROI values
 * through range helpers with bounds 0 and 1 before storing them in private fields.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class NumberRecognitionDetectorSettings : DetectorSettings
    {
        private float _minHeight;
        private float _maxHeight;
        private float _threshold;
        private RectangleF _roi;

        public float MinHeight
        {
            get
            {
                return _minHeight;
            }
            set
            {
                // The stored value is whatever CheckMinMaxFloatFitting returns for the input and
                // the bounds 0 and 1, which need not be the raw input.
                _minHeight = CheckMinMaxFloatFitting(value, 0, 1);
            }
        }

        public float MaxHeight
        {
            get
            {
                return _maxHeight;
            }
            set
            {
                _maxHeight = CheckMinMaxFloatFitting(value, 0, 1);
            }
        }

        public float Threshold
        {
            get
            {
                return _threshold;
            }
            set
            {
                _threshold = CheckMinMaxFloatFitting(value, 0, 1);
            }
        }

        public TimeSpan WaitTime
        {
            get;
            set;
        }

        public RectangleF ROI
        {
            get
            {
                return _roi;
            }
            set
            {
                _roi = CheckMinMaxRectFFitting(value, 0, 1);
            }
        }

        public bool SkipUnrecognized
        {
            get;
            set;
        }

        public NumberRecognitionDetectorSettings()
        {
            // Threshold and the two heights go through their setters, so the defaults 0.5, 0.05
            // and 0.2 pass the range helper; ROI is written straight to its field as
            // RectangleF.Empty, skipping the rectangle check.
            Threshold = 0.5f;
            MinHeight = 0.05f;
            MaxHeight = 0.2f;
            WaitTime = TimeSpan.FromSeconds(10);
            _roi = RectangleF.Empty;
            SkipUnrecognized = false;
        }
    }
}
