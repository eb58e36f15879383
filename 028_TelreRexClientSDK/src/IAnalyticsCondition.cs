namespace TelreRex.Client.SDK;

/// <summary>
/// An analytics condition, identified by a string ID and tied to a Marker.
/// </summary>
public interface IAnalyticsCondition
{
    string ID { get; }
    Marker Marker { get; }
}
