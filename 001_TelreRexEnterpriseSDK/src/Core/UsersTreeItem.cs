/*
 * Two user-tree shapes: a flat item with optional profile and auth-server flag, and an abstract
 * filtered item holding nested children.
 */
namespace TelreRex.Enterprise.SDK.Core;

public record UsersTreeItem(string Type, Guid Id, string Name,
    string? ProfileName, bool? UseAuthServer);

public abstract record FilteredUsersTreeItem(string Type, Guid Id, string Name,
    string? ProfileName, IReadOnlyList<FilteredUsersTreeItem> Children);
