namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Channel of any server kind: the server and the channel's index on it
/// </summary>
public interface IChannelId
{
    IServerId ServerId { get; }

    uint Index { get; }
}
