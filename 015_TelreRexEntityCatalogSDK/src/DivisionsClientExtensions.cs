using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Divisions;
using System.Collections.Generic;
using System.Threading;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Extension methods for the Divisions resource.
/// </summary>
public static class DivisionsClientExtensions
{
    /// <summary>
    /// Gets all divisions.
    /// </summary>
    /// <returns>All divisions</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<IReadOnlyCollection<DivisionResponse>> ListDivisionsAsync(
        this IEntityCatalogClient client,CancellationToken cancellationToken = default)
    {
        // Unlike autos, divisions come back as one read-only collection rather than a paged
        // response.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListDivisionsApiRequest(), cancellationToken);
    }

    /// <summary>
    /// Gets a specific division by ID.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The division ID</param>
    /// <returns>The requested division</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<DivisionResponse> GetDivisionAsync(
        this IEntityCatalogClient client,
        Guid id, CancellationToken cancellationToken = default)
    {
        // Only the client is checked; Guid.Empty is sent as any other id.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new GetDivisionApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Creates a new division.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <returns>The created division</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<DivisionResponse> CreateDivisionAsync(
        this IEntityCatalogClient client,
        CreateDivisionRequest request, CancellationToken cancellationToken = default)
    {
        // Only the client is checked; a null request is passed to the request object as it stands.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new CreateDivisionApiRequest(request), cancellationToken);
    }

    /// <summary>
    /// Updates an existing division.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The division ID</param>
    /// <returns>The updated division</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<DivisionResponse> UpdateDivisionAsync(
        this IEntityCatalogClient client,
        Guid id, UpdateDivisionRequest request, CancellationToken cancellationToken = default)
    {
        // The id in the path selects the division; the body only carries the changes.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new UpdateDivisionApiRequest(id, request), cancellationToken);
    }

    /// <summary>
    /// Deletes a division.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The division ID</param>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task DeleteDivisionAsync(
        this IEntityCatalogClient client,
        Guid id, CancellationToken cancellationToken = default)
    {
        // Returns a plain Task because the delete call yields no body to read.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new DeleteDivisionApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Search divisions with filters.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <returns>Matching divisions</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<IReadOnlyCollection<DivisionResponse>> SearchDivisionsAsync(
        this IEntityCatalogClient client,
        SearchDivisionsRequest? request = null, CancellationToken cancellationToken = default)
    {
        // Search here returns the full matching collection, not a page, and a null request is
        // passed through unchanged.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new SearchDivisionsApiRequest(request), cancellationToken);
    }

}
