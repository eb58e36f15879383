/*
 * Describes how a tracked object moved: distance, lifetime, speed and its points.
 */
using System.Drawing;

namespace TelreRex.Client.SDK;

public class ObjectTrajectory
{
    public float Distance { get; set; }
    
    public TimeSpan Lifetime { get; set; }

    public float Speed { get; set; }

    public IReadOnlyList<PointF> Trajectory { get; set; }
}
