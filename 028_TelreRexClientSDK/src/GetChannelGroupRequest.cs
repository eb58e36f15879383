namespace TelreRex.Client.SDK;

/// <summary>
/// The channel groups asked for, by their ids.
/// </summary>
public class GetChannelGroupRequest(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids ?? throw new ArgumentNullException(nameof(ids));
}
