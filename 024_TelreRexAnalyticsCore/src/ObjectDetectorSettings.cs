/*
 * Holds object-detector settings: a range-checked size window, a color and a color algorithm, a
 * DataLimits value and a list of shape data.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class ObjectDetectorSettings : DetectorSettings
    {
        private SizeF _minObjectSize;
        public SizeF MinObjectSize
        {
            get => _minObjectSize;
            set => _minObjectSize = CheckMinMaxSizeFFitting(value);
        }
        private SizeF _maxObjectSize;
        public SizeF MaxObjectSize
        {
            get => _maxObjectSize;
            set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
        }
        public Color ObjectColor { get; set; }
        public ColorAlgorithm Algorithm { get; set; }
        public DataLimits Total { get; set; }
        public IReadOnlyList<ObjectShapeData> Shapes { get; set; }

        public ObjectDetectorSettings()
        {
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
            // Algorithm is not assigned here and keeps its enum's zero value; Shapes starts as an
            // empty array, not null.
            ObjectColor = Color.Blue;
            Total = new DataLimits();
            Shapes = Array.Empty<ObjectShapeData>();
        }
    }
}
