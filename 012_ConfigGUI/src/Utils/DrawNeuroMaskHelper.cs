using System.Windows;

namespace ConfigGUI.Utils;

/// <summary>
/// The outline of the region that the neural detector looks at: the box around the zone's cells,
/// widened to the square that the detector crops from the frame.
/// </summary>
public static class DrawNeuroMaskHelper
{
    public static Point SetMinValues(Point current, double x, double y) => new(Math.Min(current.X, x), Math.Min(current.Y, y));

    public static Point SetMaxValues(Point current, double x, double y) => new(Math.Max(current.X, x), Math.Max(current.Y, y));

    /// <summary>
    /// The square around the rectangle's centre with the rectangle's longer side, shifted back
    /// inside the frame; a side longer than the frame is cut to it.
    /// </summary>
    public static Rect GetSquareForRectangle(Rect rectangle, Size frame)
    {
        var side = Math.Max(rectangle.Width, rectangle.Height);
        var width = Math.Min(side, frame.Width);
        var height = Math.Min(side, frame.Height);
        var left = rectangle.X + (rectangle.Width - width) / 2;
        var top = rectangle.Y + (rectangle.Height - height) / 2;
        left = Math.Max(0, Math.Min(left, frame.Width - width));
        top = Math.Max(0, Math.Min(top, frame.Height - height));
        return new Rect(left, top, width, height);
    }
}
