namespace TelreRex.Enterprise.Domain.Shared.Security;

/// <summary>
///     Rights of a user on one video server
/// </summary>
public interface IServerPermissions : IEquatable<IServerPermissions>
{
    IPermissions Server { get; }

    IPermissions Log { get; }

    IReadOnlyList<IChannelPermissions> Channels { get; }

    AccessLevel AccessLevelForEvents { get; }

    uint TxLimit { get; }
}
