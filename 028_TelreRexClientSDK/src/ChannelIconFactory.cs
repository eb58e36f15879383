namespace TelreRex.Client.SDK;

/// <summary>
/// The icons a channel may be marked with, and the empty one (no icon, index -1).
/// </summary>
public static class ChannelIconFactory
{
    /// <summary>
    /// How many icons the server's icon index chooses from.
    /// </summary>
    public const int IconsCount = 16;

    private static readonly ChannelIcon EmptyIcon = new(-1);

    public static IReadOnlyList<ChannelIcon> AvailableIcons { get; } =
        Enumerable.Range(0, IconsCount).Select(x => new ChannelIcon(x)).ToList();

    public static ChannelIcon Empty() => EmptyIcon;

    /// <summary>
    /// The icon of a server's index; an index that names none gives the empty icon.
    /// </summary>
    public static ChannelIcon FromIndex(int index) =>
        index >= 0 && index < AvailableIcons.Count ? AvailableIcons[index] : EmptyIcon;

    public static int GetIndex(ChannelIcon? icon) => icon?.Index ?? EmptyIcon.Index;
}
