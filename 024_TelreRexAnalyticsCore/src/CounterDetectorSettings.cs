/*
 * Holds counter-detector settings: a counting polyline, an average object size and object classes.
 * The default line runs horizontally from (0, 0.5) to (1, 0.5); AverageObjectSize is not
 * range-checked.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class CounterDetectorSettings : DetectorSettings
    {
        public Polyline CounterLine { get; set; }
        public SizeF AverageObjectSize { get; set; }
        public ObjectClassType Classes { get; set; }

        public CounterDetectorSettings()
        {
            CounterLine = new Polyline()
            {
                Points = new[] { new PointF(0.0f, 0.5f), new PointF(1.0f, 0.5f) }
            };
            AverageObjectSize = new SizeF(0.1f, 0.1f);
            Classes = ObjectClassType.Unclassified;
        }
    }
}
