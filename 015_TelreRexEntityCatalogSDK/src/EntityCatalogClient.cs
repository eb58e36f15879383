using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using TelreRex.EntityCatalog.SDK.Models;
using TelreRex.EntityCatalog.SDK.Requests;
using TelreRex.EntityCatalog.SDK.Requests.Metadata;

namespace TelreRex.EntityCatalog.SDK;

/// <summary>
/// Entity catalog client over HTTP. Request paths are relative, so the HttpClient's BaseAddress is the
/// API root with a trailing slash, e.g. http://host/api/v1/. Bodies use <see cref="EntityCatalogJson.Options" />;
/// the access token provider, when given, is asked for a bearer token before each request.
/// </summary>
public sealed class EntityCatalogClient(HttpClient httpClient, Func<Task<string?>>? accessTokenProvider = null) : IEntityCatalogClient
{
    private readonly HttpClient _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));

    public event AsyncEventHandler<RequestEventArgs>? OnMakingApiRequest;

    public event AsyncEventHandler<ResponseEventArgs>? OnApiResponseReceived;

    public async Task SendAsync(IRequest request, CancellationToken cancellationToken = default)
    {
        using var response = await SendCoreAsync(request, cancellationToken).ConfigureAwait(false);
    }

    public async Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default)
    {
        using var response = await SendCoreAsync(request, cancellationToken).ConfigureAwait(false);
        return (await response.Content.ReadFromJsonAsync<TResponse>(EntityCatalogJson.Options, cancellationToken).ConfigureAwait(false))!;
    }

    public async Task<DownloadedFile> DownloadAsync(IDownloadRequest request, CancellationToken cancellationToken = default)
    {
        using var response = await SendCoreAsync(request, cancellationToken).ConfigureAwait(false);
        var headers = response.Content.Headers;
        var content = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
        var fileName = (headers.ContentDisposition?.FileNameStar ?? headers.ContentDisposition?.FileName)?.Trim('"');
        return new DownloadedFile(
            content,
            headers.ContentType?.ToString() ?? "application/octet-stream",
            string.IsNullOrEmpty(fileName) ? Path.GetFileName(request.Path) : fileName);
    }

    public async Task DownloadAsync(IDownloadRequest request, Stream destination, CancellationToken cancellationToken = default)
    {
        using var response = await SendCoreAsync(request, cancellationToken).ConfigureAwait(false);
        await response.Content.CopyToAsync(destination, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The request message is not disposed: that would close the caller's upload streams.
    /// </summary>
    private async Task<HttpResponseMessage> SendCoreAsync(IRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        var message = new HttpRequestMessage(request.Method, request.Path)
        {
            Content = request.ToHttpContent(EntityCatalogJson.Options)
        };
        if (accessTokenProvider is not null && await accessTokenProvider().ConfigureAwait(false) is { Length: > 0 } token)
        {
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        // Content headers refuse If-Match, so the metadata writes' expected version is set here.
        var expectedVersion = request switch
        {
            UpsertMetadataApiRequest upsert => upsert.ExpectedVersion,
            MergeMetadataApiRequest merge => merge.ExpectedVersion,
            _ => null
        };
        if (expectedVersion is { } version)
        {
            message.Headers.IfMatch.Add(new EntityTagHeaderValue($"\"{version}\""));
        }

        await RaiseAsync(OnMakingApiRequest, new RequestEventArgs(message), cancellationToken).ConfigureAwait(false);
        var response = await _httpClient.SendAsync(message, request.CompletionOption, cancellationToken).ConfigureAwait(false);
        try
        {
            await RaiseAsync(OnApiResponseReceived, new ResponseEventArgs(response), cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw await CreateExceptionAsync(response, cancellationToken).ConfigureAwait(false);
            }

            return response;
        }
        catch
        {
            response.Dispose();
            throw;
        }
    }

    private static async Task<EntityCatalogApiException> CreateExceptionAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        EntityCatalogProblemDetails? problem = null;
        try
        {
            problem = await response.Content.ReadFromJsonAsync<EntityCatalogProblemDetails>(EntityCatalogJson.Options, cancellationToken).ConfigureAwait(false);
        }
        catch (JsonException)
        {
            // The body is not a problem document: the status line tells the error.
        }

        var message = problem?.Detail ?? problem?.Title ?? $"{(int)response.StatusCode} {response.ReasonPhrase}";
        return new EntityCatalogApiException(response.StatusCode, problem, message);
    }

    /// <summary>
    /// Awaits each handler in turn, in subscription order.
    /// </summary>
    private async ValueTask RaiseAsync<TArgs>(AsyncEventHandler<TArgs>? handlers, TArgs args, CancellationToken cancellationToken)
        where TArgs : EventArgs
    {
        if (handlers is null)
        {
            return;
        }

        foreach (var handler in handlers.GetInvocationList().Cast<AsyncEventHandler<TArgs>>())
        {
            await handler(this, args, cancellationToken).ConfigureAwait(false);
        }
    }
}
