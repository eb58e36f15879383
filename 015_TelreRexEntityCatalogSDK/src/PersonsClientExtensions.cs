/*
 * Wraps each persons endpoint as an extension method on IEntityCatalogClient. Every method checks
 * the client for null, builds one request object from its arguments, and returns the task from
 * client.SendAsync, or from client.DownloadAsync for the photo endpoints. No other argument is
 * checked here, so null options, requests or streams go on to the request types and the client
 * unchanged.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Persons;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Convenience entry points for the persons controller. These exist on top of the generated
/// request types so callers read idiomatically (<c>client.ListPersonsAsync(...)</c>) instead
/// of constructing a <see cref="ListPersonsApiRequest"/> for every call.
/// </summary>
public static class PersonsClientExtensions
{
    /// <summary>
    /// options may be null, which is the default, and is passed as is to ListPersonsApiRequest. The
    /// result is a PagedResponse, as with SearchPersonsAsync.
    /// </summary>
    public static Task<PagedResponse<PersonResponse>> ListPersonsAsync(
        this IEntityCatalogClient client,
        ListPersonsOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new ListPersonsApiRequest(options), cancellationToken);
    }

    /// <summary>
    /// A null request is allowed and forwarded; SearchPersonsApiRequest decides what is sent in
    /// that case.
    /// </summary>
    public static Task<PagedResponse<PersonResponse>> SearchPersonsAsync(
        this IEntityCatalogClient client,
        SearchPersonsRequest? request = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new SearchPersonsApiRequest(request), cancellationToken);
    }

    public static Task<PersonResponse> GetPersonAsync(this IEntityCatalogClient client, Guid id, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new GetPersonApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// Each photo comes in two forms. The Get form returns a DownloadedFile from the DownloadAsync
    /// overload without a stream, while the Download form writes into the caller's stream.
    /// </summary>
    public static Task<DownloadedFile> GetPersonOriginalPhotoAsync(this IEntityCatalogClient client, Guid id, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.DownloadAsync(new GetPersonOriginalPhotoApiRequest(id), cancellationToken);
    }

    /// <summary>
    /// destination isn't checked here and goes to DownloadAsync as is. The returned Task carries no
    /// result value.
    /// </summary>
    public static Task DownloadPersonOriginalPhotoAsync(this IEntityCatalogClient client, Guid id, Stream destination, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.DownloadAsync(new GetPersonOriginalPhotoApiRequest(id), destination, cancellationToken);
    }

    public static Task<DownloadedFile> GetPersonDisplayPhotoAsync(this IEntityCatalogClient client, Guid id, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.DownloadAsync(new GetPersonDisplayPhotoApiRequest(id), cancellationToken);
    }

    public static Task DownloadPersonDisplayPhotoAsync(this IEntityCatalogClient client, Guid id, Stream destination, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.DownloadAsync(new GetPersonDisplayPhotoApiRequest(id), destination, cancellationToken);
    }

    /// <summary>
    /// request is not null-checked here, unlike client; it is placed directly in
    /// CreatePersonApiRequest.
    /// </summary>
    public static Task<PersonResponse> CreatePersonAsync(this IEntityCatalogClient client, CreatePersonRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new CreatePersonApiRequest(request), cancellationToken);
    }

    /// <summary>
    /// id selects the person and request carries the changes; both go into one
    /// UpdatePersonApiRequest.
    /// </summary>
    public static Task<PersonResponse> UpdatePersonAsync(this IEntityCatalogClient client, Guid id, UpdatePersonRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new UpdatePersonApiRequest(id, request), cancellationToken);
    }

    /// <summary>
    /// Completes with no result value, so callers only see success or an exception from the client.
    /// </summary>
    public static Task DeletePersonAsync(this IEntityCatalogClient client, Guid id, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(client);
        return client.SendAsync(new DeletePersonApiRequest(id), cancellationToken);
    }
}
