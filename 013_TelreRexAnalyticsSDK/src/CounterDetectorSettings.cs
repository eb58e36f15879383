/*
 * Configures a counter detector with a polyline, an average object size checked when assigned, and
 * the object classes to take into account.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class CounterDetectorSettings : DetectorSettings, INeurotrackedDetectorSettings
    {
        private SizeF _averageObjectSize;

        public CounterDetectorSettings()
        {
            // The default line is horizontal at y = 0.5 and runs from x = 0 to x = 1.
            CounterLine = new Polyline { Points = [new PointF(0, 0.5f), new PointF(1, 0.5f)] };
            AverageObjectSize = new SizeF(0.1f, 0.1f);
        }

        public Polyline CounterLine { get; set; }

        public SizeF AverageObjectSize
        {
            get => _averageObjectSize;
            set => _averageObjectSize = CheckMinMaxSizeFFitting(value);
        }

        /// <summary>
        /// The constructor does not set this, so it starts at the enum's default value.
        /// </summary>
        public ObjectClassType Classes { get; set; }
    }
}
