/*
 * Holds four PointF values plus a width and height; with no constructor, all of them start at
 * zero.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core
{
	public class CameraPerspective
	{
		public PointF P0
		{
			get;
			set;
		}

		public PointF P1
		{
			get;
			set;
		}

		public PointF P2
		{
			get;
			set;
		}

		public PointF P3
		{
			get;
			set;
		}

		public float Width
		{
			get;
			set;
		}

		public float Height
		{
			get;
			set;
		}
	}
}
