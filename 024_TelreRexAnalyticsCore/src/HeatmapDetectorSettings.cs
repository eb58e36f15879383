/*
 * Holds heatmap settings: a realtime period and frequency, a store period, a range-checked
 * object-size window, and trajectory and flow switches. The three TimeSpans are not validated, so
 * a zero frequency is stored as given.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class HeatmapDetectorSettings : DetectorSettings
    {
        public TimeSpan RealtimePeriod { get; set; }
        public TimeSpan RealtimeFrequency { get; set; }
        public TimeSpan StorePeriod { get; set; }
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
        public bool BuildTrajectories { get; set; }
        public bool BuildFlow { get; set; }

        public HeatmapDetectorSettings()
        {
            // RealtimePeriod and StorePeriod default to five minutes and RealtimeFrequency to one
            // second; trajectory and flow building start off.
            RealtimePeriod = TimeSpan.FromMinutes(5.0);
            RealtimeFrequency = TimeSpan.FromSeconds(1.0);
            StorePeriod = TimeSpan.FromMinutes(5.0);
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
            BuildTrajectories = false;
            BuildFlow = false;
        }
    }
}
