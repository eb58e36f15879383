/*
 * Requests to list, get, create, update and delete groups, built like the division requests, with
 * fixed paths and JSON bodies for create and update.
 */
using TelreRex.EntityCatalog.SDK.Models;
using System.Net.Http;

namespace TelreRex.EntityCatalog.SDK.Requests.Groups;

public sealed class ListGroupsApiRequest : RequestBase<IReadOnlyCollection<GroupResponse>>
{
    public ListGroupsApiRequest()
        : base(HttpMethod.Get, "groups")
    {
    }
}

public sealed class GetGroupApiRequest : RequestBase<GroupResponse>
{
    /// <summary>
    /// The Guid goes in with its default hyphenated D format, which matches the other id paths.
    /// </summary>
    public GetGroupApiRequest(Guid id)
        : base(HttpMethod.Get, $"groups/{id}")
    {
    }
}

public sealed class CreateGroupApiRequest : JsonRequest<CreateGroupRequest, GroupResponse>
{
    public CreateGroupApiRequest(CreateGroupRequest request)
        : base(HttpMethod.Post, "groups", request)
    {
    }
}

public sealed class UpdateGroupApiRequest : JsonRequest<UpdateGroupRequest, GroupResponse>
{
    /// <summary>
    /// PATCH sends the UpdateGroupRequest as the JSON body to the group's own path.
    /// </summary>
    public UpdateGroupApiRequest(Guid id, UpdateGroupRequest request)
        : base(HttpMethod.Patch, $"groups/{id}", request)
    {
    }
}

public sealed class DeleteGroupApiRequest : RequestBase
{
    public DeleteGroupApiRequest(Guid id)
        : base(HttpMethod.Delete, $"groups/{id}")
    {
    }
}
