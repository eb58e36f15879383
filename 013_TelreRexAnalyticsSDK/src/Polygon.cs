/*
 * Holds polygon points; the constructor also assigns through the range-checking setter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TelreRex.Analytics.SDK
{
	public class Polygon
	{
		private IReadOnlyList<PointF> _points;
		public IReadOnlyList<PointF> Points
		{
			get
			{
				return _points;
			}
			// Coordinates must be in 0 to 1 inclusive; (1.2, 0.5) throws and keeps the old list.
			set
			{
				// Check for out of bounds.
				if (value.Any(pointF => pointF.X > 1 || pointF.X < 0 || pointF.Y > 1 || pointF.Y < 0))
					throw new ArgumentException("Value must be not less than 0.0 and no more than 1.0");
				_points = value;
			}
		}

		public Polygon()
		{
			Points = new List<PointF>();
		}
	}
}
