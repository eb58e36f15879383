/*
 * Polyline and Polygon validate every point against [0, 1] on both axes when a list is assigned,
 * and throw ArgumentException otherwise. For example, (0.5, 1.0) passes and (1.1, 0) throws.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.Types
{
    public class Polyline
    {
        private IList<PointF> _points;

        public IList<PointF> Points
        {
            get => _points;
            set
            {
                // The check runs only at assignment: points added to the list later are not
                // checked, and assigning null makes Any throw ArgumentNullException.
                if (value.Any((pointF => pointF.X > 1.0f
                                         || pointF.X < 0.0f
                                         || pointF.Y > 1.0f
                                         || pointF.Y < 0.0f)))
                {
                    throw new System.ArgumentException($"Value must be not less than 0.0 and no more than 1.0");
                }

                _points = value;
            }
        }

        public Polyline()
        {
            // An empty list passes the check, so a new instance has no points.
            Points = new List<PointF>();
        }
    }

    public class Polygon
    {
        private IList<PointF> _points;
        
        public IList<PointF> Points
        {
            get => _points;
            set
            {
                // Same check as Polyline; nothing here requires a minimum number of vertices.
                if (value.Any((pointF => pointF.X > 1.0f
                                         || pointF.X < 0.0f
                                         || pointF.Y > 1.0f
                                         || pointF.Y < 0.0f)))
                {
                    throw new System.ArgumentException($"Value must be not less than 0.0 and no more than 1.0");
                }

                _points = value;
            }
        }

        public Polygon()
        {
            Points = new List<PointF>();
        }
    }
}
