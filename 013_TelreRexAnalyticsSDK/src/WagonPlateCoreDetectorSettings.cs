/*
 * Holds plate size limits and a rectangular region for the wagon plate core detector.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class WagonPlateCoreDetectorSettings : DetectorSettings
    {
        /// <summary>
        /// These defaults are assigned straight to the fields, so they skip
        /// CheckMinMaxSizeFFitting; only values set later through the properties are checked.
        /// </summary>
        private SizeF _minPlateSize = new SizeF(0.08f, 0.04f);
        private SizeF _maxPlateSize = new SizeF(0.42f, 0.18f);
        private RectangleF _roi = RectangleF.Empty;

        public SizeF MinPlateSize
        {
            get => _minPlateSize;
            set => _minPlateSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public SizeF MaxPlateSize
        {
            get => _maxPlateSize;
            set => _maxPlateSize = CheckMinMaxSizeFFitting(value, 0.0f, 1.0f);
        }

        public RectangleF Roi { get => _roi; set => _roi = value; }
    }
}
