namespace TelreRex.Client.SDK;

/// <summary>
/// An analytics record that the server identifies by ID; DistinctEntities drops repeats by it.
/// </summary>
public interface IAnalyticsEntity
{
    string ID { get; }
}
