namespace TelreRex.Client.SDK;

/// <summary>
/// An icon a user marks a channel's cell with, told by its index on the server (a channel's
/// UserIconSettings.IconIndex); -1 is no icon. The icons' drawings are art and are not part of the
/// code.
/// </summary>
public sealed class ChannelIcon(int index)
{
    public int Index { get; } = index;

    public override bool Equals(object? obj) => obj is ChannelIcon other && other.Index == Index;

    public override int GetHashCode() => Index;

    public static bool operator ==(ChannelIcon? left, ChannelIcon? right) => Equals(left, right);

    public static bool operator !=(ChannelIcon? left, ChannelIcon? right) => !Equals(left, right);

    public override string ToString() => Index.ToString();
}
