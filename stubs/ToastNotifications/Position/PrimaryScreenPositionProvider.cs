// Stand-in for ToastNotifications (not served here): toasts in a corner of the primary screen's work area.
using System.Windows;

namespace ToastNotifications.Position;

public class PrimaryScreenPositionProvider : IPositionProvider
{
    private readonly Corner _corner;
    private readonly double _offsetX;
    private readonly double _offsetY;

    /// <param name="offsetX">The distance from the screen's left or right edge.</param>
    /// <param name="offsetY">The distance from the screen's top or bottom edge.</param>
    public PrimaryScreenPositionProvider(Corner corner, double offsetX, double offsetY)
    {
        _corner = corner;
        _offsetX = offsetX;
        _offsetY = offsetY;
    }

    public bool StacksDownward => _corner is Corner.TopLeft or Corner.TopRight;

    public Point GetPosition(double width, double height)
    {
        var area = SystemParameters.WorkArea;
        var x = _corner switch
        {
            Corner.TopLeft or Corner.BottomLeft => area.Left + _offsetX,
            Corner.BottomCenter => area.Left + (area.Width - width) / 2,
            _ => area.Right - width - _offsetX,
        };
        var y = StacksDownward ? area.Top + _offsetY : area.Bottom - height - _offsetY;
        return new Point(x, y);
    }
}
