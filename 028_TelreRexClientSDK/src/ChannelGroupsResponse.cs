namespace TelreRex.Client.SDK;

/// <summary>
/// The channel groups found, in the order asked for.
/// </summary>
public class ChannelGroupsResponse(IReadOnlyList<ChannelsGroup> groups)
{
    public IReadOnlyList<ChannelsGroup> Groups { get; } = groups;
}
