/*
 * Partial interface that adds a unique marker to an IMarked object.
 */
namespace TelreRex.Client.SDK;

public partial interface IUniqueMarked : IMarked {
    Marker UniqueMarker { get; }
}
