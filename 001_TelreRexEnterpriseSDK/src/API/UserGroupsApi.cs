/*
 * Wraps the user-group endpoints: each method builds a Uri with the base class's GetUri and hands
 * it, plus any request body and the cancellation token, to the shared internal HTTP client. Only
 * adding returns a typed UsersGroup; update and delete return a WebOperationResult.
 */
using TelreRex.Enterprise.SDK.Core;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Enterprise.SDK.API;

public class UserGroupsApi : BaseApi
{
	/// <summary>
	/// The constructor is internal, so only this assembly creates instances; the "UserGroups"
	/// string goes to the base class with the address.
	/// </summary>
	internal UserGroupsApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "UserGroups")
	{
	}

	public Task<WebRequiredResult<UsersGroup>> AddUserGroupAsync(AddUserGroupRequest addUserGroupRequest, CancellationToken cancellationToken)
	{
		Uri uri = GetUri();
		return _httpClientInternal.PostRequiredAsync<AddUserGroupRequest, UsersGroup>(uri, addUserGroupRequest, cancellationToken);
	}

	public Task<WebOperationResult> UpdateUserGroupAsync(UserGroupId groupId, UpdateUserGroupRequest updateUserGroupRequest, CancellationToken cancellationToken)
	{
		// The group id is turned into text with its ToString and passed as the extra GetUri
		// argument; delete builds its Uri the same way.
		Uri uri = GetUri($"{groupId}");
		return _httpClientInternal.PatchAsync(uri, updateUserGroupRequest, cancellationToken);
	}

	public Task<WebOperationResult> DeleteUserGroupAsync(UserGroupId groupId, CancellationToken cancellationToken)
	{
		Uri uri = GetUri($"{groupId}");
		return _httpClientInternal.DeleteAsync(uri, cancellationToken);
	}

	public record AddUserGroupRequest(string GroupName, UserGroupId? ParentGroupId);

	public record UpdateUserGroupRequest(string GroupName);

	/// <summary>
	/// Sets the tree-item kind to "Group" and passes null for the last two base arguments.
	/// </summary>
	public record UsersGroup(Guid Id, string Name) : UsersTreeItem("Group", Id, Name, null, null);

	public record FilteredUsersGroup(Guid Id, string Name, string ProfileName, IReadOnlyList<FilteredUsersTreeItem> Children) : FilteredUsersTreeItem("Group", Id, Name, ProfileName, Children);
}
