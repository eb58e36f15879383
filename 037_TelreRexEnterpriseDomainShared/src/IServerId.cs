/*
 * Abstract record base for server identifiers that must be comparable across kinds.
 */
namespace TelreRex.Enterprise.Domain.Shared;

public abstract record IServerId : IComparable<IServerId>
{
    public abstract int CompareTo(IServerId? other);
}
