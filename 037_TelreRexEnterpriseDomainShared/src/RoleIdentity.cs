namespace TelreRex.Enterprise.Domain.Shared;

public sealed record RoleIdentity(RoleId Id, string Name);
