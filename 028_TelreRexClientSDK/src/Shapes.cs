using System.Drawing;

namespace TelreRex.Client.SDK;

/// <summary>
/// A line of a detector's settings, through Points in frame coordinates.
/// </summary>
public class Polyline(IReadOnlyList<PointF> points)
{
    public IReadOnlyList<PointF> Points { get; } = points;
}

/// <summary>
/// A zone of a detector's settings, bounded by Points in frame coordinates.
/// </summary>
public class Polygon(IReadOnlyList<PointF> points)
{
    public IReadOnlyList<PointF> Points { get; } = points;
}
