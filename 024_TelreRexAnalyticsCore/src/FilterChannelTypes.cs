/*
 * Filter inputs for finding a channel: an optional channel marker and an optional polygon area
 * with its mode.
 */
namespace TelreRex.Analytics.Core;

public class AreaFilter
{
    public Polygon? Area { get; init; }
    public AreaMode AreaMode { get; init; }
}

public class FindChannelFilter
{
    public ChannelMarker? Channel { get; init; }
    public AreaFilter? AreaFilter { get; init; }
}
