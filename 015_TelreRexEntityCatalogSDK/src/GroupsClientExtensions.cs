using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Groups;
using System.Collections.Generic;
using System.Threading;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Extension methods for the Groups resource.
/// </summary>
public static class GroupsClientExtensions
{
    /// <summary>
    /// Gets all groups.
    /// </summary>
    /// <returns>All groups</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<IReadOnlyCollection<GroupResponse>> ListGroupsAsync(
        this IEntityCatalogClient client,CancellationToken cancellationToken = default)
    {
        // Groups are listed as one read-only collection, with no filters or paging.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListGroupsApiRequest(), cancellationToken);
    }

    /// <summary>
    /// Gets a specific group by ID.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The group ID</param>
    /// <returns>The requested group</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<GroupResponse> GetGroupAsync(
        this IEntityCatalogClient client,
        Guid id, CancellationToken cancellationToken = default)
    {
        // Only the client is checked; Guid.Empty is sent as any other id.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new GetGroupApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Creates a new group.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <returns>The created group</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<GroupResponse> CreateGroupAsync(
        this IEntityCatalogClient client,
        CreateGroupRequest request, CancellationToken cancellationToken = default)
    {
        // Only the client is checked; a null request is passed to the request object as it stands.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new CreateGroupApiRequest(request), cancellationToken);
    }

    /// <summary>
    /// Updates an existing group.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The group ID</param>
    /// <returns>The updated group</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<GroupResponse> UpdateGroupAsync(
        this IEntityCatalogClient client,
        Guid id, UpdateGroupRequest request, CancellationToken cancellationToken = default)
    {
        // The id in the path selects the group; the body only carries the changes.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new UpdateGroupApiRequest(id, request), cancellationToken);
    }

    /// <summary>
    /// Deletes a group.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The group ID</param>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task DeleteGroupAsync(
        this IEntityCatalogClient client,
        Guid id, CancellationToken cancellationToken = default)
    {
        // Returns a plain Task because the delete call yields no body to read.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new DeleteGroupApiRequest(id), cancellationToken);
    }

}
