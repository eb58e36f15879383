namespace TelreRex.Enterprise.Domain.Shared.Security;

/// <summary>
///     The four rights on a server, its log or a channel
/// </summary>
public interface IPermissions : IEquatable<IPermissions>
{
    bool CanConnect { get; }

    bool CanSetup { get; }

    bool CanPlayArchive { get; }

    bool CanControl { get; }
}
