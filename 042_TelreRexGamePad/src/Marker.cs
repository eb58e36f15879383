using TelreRex.Client.SDK.GamePad;

namespace TelreRex.GamePad;

/// <summary>
/// Identity is the device instance GUID only; two markers with different names but the same Id are
/// equal.
/// </summary>
internal class Marker : IGamePadMarker, IEquatable<IGamePadMarker>
{
    #region Implementation of IGamePadMarker
    public Guid Id { get; }
    public string Name { get; }
    #endregion

    public Marker(Guid id, string name)
    {
        Id = id;
        // A null name becomes empty, so Name is never null.
        Name = name ?? string.Empty;
    }

    #region Implementation of IEquatable<IGamePadMarker>
    /// <summary>
    /// Equals and GetHashCode both use the Id, so hash-based collections treat equal markers alike.
    /// </summary>
    public bool Equals(IGamePadMarker? other)
    {
        return other is not null && other.Id == Id;
    }

    public override bool Equals(object? obj) => Equals(obj as IGamePadMarker);

    public override int GetHashCode() => Id.GetHashCode();
    #endregion
}
