/*
 * Stores four points plus a width and height as plain settable values, with no range checks.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
	public class CameraPerspective
	{
		public PointF P0 { get; set; }
		public PointF P1 { get; set; }
		public PointF P2 { get; set; }
		public PointF P3 { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
	}
}
