/*
 * Stores a sequence of PointF values, set to an empty array so a new instance never has a null
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class Polyline
    {
        public IReadOnlyList<PointF> Points
        {
            get;
            set;
        }

        public Polyline()
        {
            Points = Array.Empty<PointF>();
        }
    }
}
