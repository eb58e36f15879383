/*
 * Holds a point list that the constructor starts as an empty array rather than null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public class Polygon
    {
        public IReadOnlyList<PointF> Points
        {
            get;
            set;
        }

        public Polygon()
        {
            Points = Array.Empty<PointF>();
        }
    }
}
