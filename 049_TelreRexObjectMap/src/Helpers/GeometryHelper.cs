using System.Windows;

namespace TelreRex.ObjectMap.Helpers
{
	public static class GeometryHelper
	{
		/// <summary>
		/// Margin that puts a window of the given size at the point, moved back inside the area
		/// where it would stick out (to the top left corner when it is larger than the area).
		/// </summary>
		public static Thickness GetPosition(Point point, double width, double height, Size area)
		{
			var left = Math.Max(0, Math.Min(point.X, area.Width - width));
			var top = Math.Max(0, Math.Min(point.Y, area.Height - height));
			return new Thickness(left, top, 0, 0);
		}
	}
}
