using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Positions;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Convenience entry points for the positions controller. These exist on top of the generated
/// request types so callers read idiomatically (<c>client.ListPositionsAsync(...)</c>) instead
/// of constructing a <see cref="ListPositionsApiRequest"/> for every call.
/// </summary>
public static class PositionsClientExtensions
{
    /// <summary>
    /// Returns the full collection with no paging or filter options.
    /// </summary>
    public static Task<IReadOnlyCollection<PositionResponse>> ListPositionsAsync(
        this IEntityCatalogClient client,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListPositionsApiRequest(), cancellationToken);
    }

    public static Task<PositionResponse> GetPositionAsync(this IEntityCatalogClient client, Guid id, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new GetPositionApiRequest(id), cancellationToken);
    }

    public static Task<PositionResponse> CreatePositionAsync(this IEntityCatalogClient client, CreatePositionRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new CreatePositionApiRequest(request), cancellationToken);
    }

    public static Task<PositionResponse> UpdatePositionAsync(this IEntityCatalogClient client, Guid id, UpdatePositionRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new UpdatePositionApiRequest(id, request), cancellationToken);
    }

    public static Task DeletePositionAsync(this IEntityCatalogClient client, Guid id, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new DeletePositionApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Runs the server-side position search. Unlike the person search, the result is a plain
    /// list rather than a paged response.
    /// </summary>
    public static Task<IReadOnlyCollection<PositionResponse>> SearchPositionsAsync(
        this IEntityCatalogClient client,
        SearchPositionsRequest? request = null,
        CancellationToken cancellationToken = default)
    {
        // A null request is passed through, the same as in the person search.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new SearchPositionsApiRequest(request), cancellationToken);
    }
}
