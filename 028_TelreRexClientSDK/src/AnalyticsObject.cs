/*
 * Carries one tracked analytics object's location, movement and classification; class confidence
 * is null when absent.
 */
using System.Drawing;

namespace TelreRex.Client.SDK;

using Events;

public class AnalyticsObject
{
    public Guid ID { get; set; }

    public RectangleF BoundingBox { get; set; }

    public ObjectTrajectory Trajectory { get; set; }

    public ObjectClassType ClassType { get; set; }

    public int? ClassConfidence { get; set; }
}
