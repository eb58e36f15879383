/*
 * Holds line-crossing detector settings: a list of polylines, a range-checked object-size window,
 * crossing and trespass modes, a stay time and object classes. The constructor uses the enum
 * Default values and an empty Lines list rather than null.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class CrossLineDetectorSettings : DetectorSettings
    {
        public IReadOnlyList<Polyline> Lines { get; set; }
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

        public CrossLineDetectorSettings()
        {
            Lines = Array.Empty<Polyline>();
            MinObjectSize = new SizeF(0.05f, 0.05f);
            MaxObjectSize = new SizeF(0.5f, 0.5f);
            Cross = CrossType.Default;
            Trespass = TrespassType.Default;
            // StayTime has no range check, so a negative span is stored as given; the default is
            // zero.
            StayTime = TimeSpan.Zero;
            Classes = ObjectClassType.Unclassified;
        }
    }
}
