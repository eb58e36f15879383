namespace TelreRex.Client.SDK;

/// <summary>
/// Marker interface for objects whose Marker is unique among their kind.
/// </summary>
public partial interface IUniqueMarked : IMarked
{
}
