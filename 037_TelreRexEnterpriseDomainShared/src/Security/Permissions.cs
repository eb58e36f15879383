/*
 * Immutable set of four permission flags that can be copied from any IPermissions and compared
 * with one by value.
 */
namespace TelreRex.Enterprise.Domain.Shared.Security;

public readonly record struct Permissions(bool CanConnect, bool CanSetup, bool CanPlayArchive, bool CanControl) : IPermissions
{
    public static readonly Permissions Empty = new(false, false, false, false);

    public static Permissions CreateFrom(IPermissions permissions) => new()
    {
        CanConnect = permissions.CanConnect,
        CanSetup = permissions.CanSetup,
        CanPlayArchive = permissions.CanPlayArchive,
        CanControl = permissions.CanControl
    };

    /// <summary>
    /// Compares flag by flag against any IPermissions implementation; null is never equal.
    /// </summary>
    public bool Equals(IPermissions? other) =>
        other is not null &&
        CanConnect == other.CanConnect &&
        CanSetup == other.CanSetup &&
        CanPlayArchive == other.CanPlayArchive &&
        CanControl == other.CanControl;
}
