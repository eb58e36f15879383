/*
 * Holds intrusion-detector settings: a list of area polygons, a range-checked object-size window,
 * crossing and trespass modes, a stay time and object classes. Apart from holding Areas instead of
 * Lines, its members and defaults match CrossLineDetectorSettings.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class IntrusionDetectorSettings : DetectorSettings
    {
        public IReadOnlyList<Polygon> Areas { get; set; }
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
        public CrossType Cross { get; set; }
        public TrespassType Trespass { get; set; }
        public TimeSpan StayTime { get; set; }
        public ObjectClassType Classes { get; set; }

        public IntrusionDetectorSettings()
        {
            // Areas starts as an empty array rather than null, so callers can enumerate it before
            // any area is set.
            Areas = Array.Empty<Polygon>();
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
            Cross = CrossType.Default;
            Trespass = TrespassType.Default;
            StayTime = TimeSpan.Zero;
            Classes = ObjectClassType.Unclassified;
        }
    }
}
