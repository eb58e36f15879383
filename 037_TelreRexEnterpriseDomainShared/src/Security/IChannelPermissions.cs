namespace TelreRex.Enterprise.Domain.Shared.Security;

/// <summary>
///     Rights on a channel, with the rights on its audio
/// </summary>
public interface IChannelPermissions : IPermissions, IEquatable<IChannelPermissions>
{
    IPermissions AudioPermissions { get; }
}
