using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Autos;
using System.Threading;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Extension methods for the Autos resource.
/// </summary>
public static class AutosClientExtensions
{
    /// <summary>
    /// Gets all autos with optional filters.
    /// </summary>
    /// <returns>All autos with optional filters</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<PagedResponse<AutoResponse>> ListAutosAsync(
        this IEntityCatalogClient client,
        ListAutosOptions? options = null, CancellationToken cancellationToken = default)
    {
        // The null check runs before the request object is built, so a null client fails with
        // ArgumentNullException naming the client rather than a NullReferenceException. Options
        // may be null and are passed through as they stand.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListAutosApiRequest(options), cancellationToken);
    }

    /// <summary>
    /// Gets a specific auto by ID.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The auto ID</param>
    /// <returns>The requested auto</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<AutoResponse> GetAutoAsync(
        this IEntityCatalogClient client,
        Guid id, CancellationToken cancellationToken = default)
    {
        // Only the client is checked here; the id is passed as given, so Guid.Empty reaches the
        // request unchanged.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new GetAutoApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Downloads the photo of specified auto.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The auto ID</param>
    /// <returns>The requested photo</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<DownloadedFile> GetAutoPhotoAsync(
        this IEntityCatalogClient client,
        Guid id, CancellationToken cancellationToken = default)
    {
        // This overload goes through DownloadAsync rather than SendAsync, returning the photo as a
        // DownloadedFile instead of a deserialized model.
        ArgumentNullException.ThrowIfNull(client);
        return client.DownloadAsync(new GetAutoPhotoApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Downloads the photo of specified auto.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The auto ID</param>
    /// <param name="destination">The stream to write the photo content to.</param>
    /// <returns>The requested photo</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task DownloadAutoPhotoAsync(
        this IEntityCatalogClient client,
        Guid id, Stream destination, CancellationToken cancellationToken = default)
    {
        // The destination stream is not checked here and is handed straight to DownloadAsync; the
        // caller keeps ownership of it.
        ArgumentNullException.ThrowIfNull(client);
        return client.DownloadAsync(new GetAutoPhotoApiRequest(id), destination, cancellationToken);
    }

    /// <summary>
    /// Creates a new auto.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <returns>The created auto</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<AutoResponse> CreateAutoAsync(
        this IEntityCatalogClient client,
        CreateAutoRequest request, CancellationToken cancellationToken = default)
    {
        // Only the client is checked; a null request is passed to the request object as it stands.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new CreateAutoApiRequest(request), cancellationToken);
    }

    /// <summary>
    /// Updates an existing auto.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The auto ID</param>
    /// <returns>The updated auto</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<AutoResponse> UpdateAutoAsync(
        this IEntityCatalogClient client,
        Guid id, UpdateAutoRequest request, CancellationToken cancellationToken = default)
    {
        // The id and the request body travel separately, so the id given here selects the record
        // regardless of the body.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new UpdateAutoApiRequest(id, request), cancellationToken);
    }

    /// <summary>
    /// Deletes an auto.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <param name="id">The auto ID</param>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task DeleteAutoAsync(
        this IEntityCatalogClient client,
        Guid id, CancellationToken cancellationToken = default)
    {
        // Returns a plain Task because the delete call yields no body to read.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new DeleteAutoApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Search autos with filters.
    /// </summary>
    /// <param name="client">The client invoking this operation.</param>
    /// <returns>Matching autos</returns>
    /// <exception cref="IApiException">Thrown when the API returns a non-success status code.</exception>
    public static Task<PagedResponse<AutoResponse>> SearchAutosAsync(
        this IEntityCatalogClient client,
        SearchAutosRequest? request = null, CancellationToken cancellationToken = default)
    {
        // A null search request is allowed by the signature and passed through unchanged.
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new SearchAutosApiRequest(request), cancellationToken);
    }

    public static Task<IReadOnlyCollection<AutoModelResponse>> ListAutoModelsAsync(
        this IEntityCatalogClient client, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListAutoModelsApiRequest(), cancellationToken);
    }

    public static Task<IReadOnlyCollection<AutoColorResponse>> ListAutoColorsAsync(
        this IEntityCatalogClient client, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListAutoColorsApiRequest(), cancellationToken);
    }

}
