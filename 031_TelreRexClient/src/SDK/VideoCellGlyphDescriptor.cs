using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// A glyph of a video cell (a pin, a sensor) saved with the cell: what it shows (Marker) and the
/// view model that shows it. Two descriptors of one kind and marker are the same glyph.
/// </summary>
[DataContract(Namespace = "")]
public abstract class VideoCellGlyphDescriptor : IEquatable<VideoCellGlyphDescriptor>
{
    [DataMember(Name = nameof(Marker))]
    private Marker _marker;

    protected VideoCellGlyphDescriptor(Marker marker)
    {
        _marker = marker ?? throw new ArgumentNullException(nameof(marker));
    }

    public Marker Marker => _marker;

    public abstract Type ViewModelType { get; }

    /// <summary>
    /// The object the view model shows, found among the connected channels; false while it is not
    /// there.
    /// </summary>
    public abstract bool TryFindModel(IChannelsProvider channelsProvider, out object? model);

    public bool Equals(VideoCellGlyphDescriptor? other)
        => other is not null && other.GetType() == GetType() && other.Marker == Marker;

    public override bool Equals(object? obj) => Equals(obj as VideoCellGlyphDescriptor);

    public override int GetHashCode() => HashCode.Combine(GetType(), Marker);
}
