using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Controls;

/// <summary>
/// Turns a cell's digital zoom into the transform of its picture. Values: the zoom position
/// (CellDigitalZoom.CurrentPosition), its View (bound only so that every zoom and pan converts
/// again), and the picture's width and height. A PanZoomPosition's View is a fraction of the frame
/// whose X and Y place the view in the free range, so the view's left edge is X·(1−Width) and its
/// top Y·(1−Height); the picture is scaled by 1/Width, 1/Height and moved so that this corner
/// lands on its top-left. Example: View (0.5, 0.5, 0.5, 0.5) on a 400×200 picture shows the middle
/// half of each side: scale 2, offset (−200, −100). Without a position, or with another kind of
/// position (the fisheye ones, whose View is in radians), the whole frame is shown.
/// </summary>
public class ZoomViewToTransformConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		if (values.Length < 4 || values[0] is not PanZoomPosition position
			|| values[2] is not double width || values[3] is not double height)
		{
			return Transform.Identity;
		}

		var view = position.GetZoomRect();
		// PanZoomPosition keeps the size between 1/16 and 1; a zero size would divide by zero.
		if (view.Width <= 0 || view.Height <= 0)
		{
			return Transform.Identity;
		}

		var left = view.X * (1 - view.Width);
		var top = view.Y * (1 - view.Height);
		return new MatrixTransform(1 / view.Width, 0, 0, 1 / view.Height,
			-left * width / view.Width, -top * height / view.Height);
	}

	/// <summary>
	/// This converter works one way only.
	/// </summary>
	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
