/*
 * Sends JSON requests to a middleware HTTP API and turns failed responses into typed exceptions.
 * TryAcquireApproveAsync and PostAsync go through SendRequestAsync, which calls
 * SendRequestInternalAsync. That inner method sends the request, reads the body as text and
 * returns the parsed data, the status and any parsed error. SendRequestAsync then throws a built
 * exception for statuses of 400 and above. The constructor puts the bearer token on the shared
 * HttpClient once, so it rides on every later request through that instance.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using TelreRex.Exporter.Models.Middleware;

namespace TelreRex.Exporter.ArchiveSource;

public class MiddlewareClientOptions
{
    /// <summary>
    /// When this is null or empty, no Authorization header is set.
    /// </summary>
    public string? Token { get; set; }

    public MiddlewareClientOptions(string jwtToken)
    {
        Token = jwtToken;
    }
}

public class MiddlewareClient
{
    private readonly HttpClient _httpClient;
    private readonly MiddlewareClientOptions _options;
    private readonly JsonSerializerOptions _jsonOptions;

    /// <summary>
    /// The options argument must not be null, because SetAuthorizationHeader reads its Token
    /// straight away.
    /// </summary>
    public MiddlewareClient(HttpClient httpClient, JsonSerializerOptions jsonOptions, MiddlewareClientOptions options)
    {
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        _jsonOptions = jsonOptions ?? throw new ArgumentNullException(nameof(jsonOptions));
        _options = options;

        SetAuthorizationHeader();
    }

    private void SetAuthorizationHeader()
    {
        if (!string.IsNullOrEmpty(_options.Token))
        {
            // This is set on DefaultRequestHeaders rather than on each message, so it also applies
            // to anything else that sends through the same HttpClient.
            _httpClient.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", _options.Token);
        }
    }

    /// <summary>
    /// The path is relative, so it resolves against the HttpClient's BaseAddress.
    /// </summary>
    public async Task<MiddlewareVideoAuthResponse> TryAcquireApproveAsync(MiddlewareVideoAuthRequest request, CancellationToken cancellationToken = default)
    {
        return await PostAsync<MiddlewareVideoAuthRequest, MiddlewareVideoAuthResponse>(
            "/api/v1/video/auth",
            request,
            _jsonOptions,
            cancellationToken);
    }

    private async Task<TResponse> SendRequestAsync<TRequest, TResponse>(
            HttpMethod method,
            string endpoint,
            TRequest? request = default,
            JsonSerializerOptions? jsonOptions = null,
            CancellationToken cancellationToken = default)
    {
        var (data, responseStatus, error) = await SendRequestInternalAsync<TRequest, TResponse>(
            method, endpoint, request, jsonOptions, cancellationToken);

        if (responseStatus >= HttpStatusCode.BadRequest)
        {
            throw BuildException(error, responseStatus, endpoint);
        }

        // Data is null when a success body was empty and TResponse is not string; the
        // null-forgiving operator only silences the compiler.
        return data!;
    }

    private async Task<(TResponse? Data, HttpStatusCode StatusCode, MiddlewareErrorResponse? ErrorResponse)>
        SendRequestInternalAsync<TRequest, TResponse>(
            HttpMethod method,
            string endpoint,
            TRequest? request = default,
            JsonSerializerOptions? jsonOptions = null,
            CancellationToken cancellationToken = default)
    {
        var httpRequest = new HttpRequestMessage(method, endpoint);

        // A body is attached only for POST, PUT and PATCH with a non-null request, so other
        // methods send no content.
        if (request != null &&
            (method == HttpMethod.Post || method == HttpMethod.Put || method == HttpMethod.Patch))
        {
            var options = jsonOptions ?? _jsonOptions;
            httpRequest.Content = JsonContent.Create(request, options: options);
        }

        try
        {
            var response = await _httpClient.SendAsync(httpRequest, cancellationToken);
            // The body is read as text first so the same string can be parsed either as an error
            // or as the success payload.
            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                MiddlewareErrorResponse? errorResponse = null;
                try
                {
                    // An empty error body leaves errorResponse null, so BuildException falls back
                    // to its status-based message. A non-empty error body is parsed with the
                    // client's own options, not the per-call ones.
                    if (!string.IsNullOrEmpty(responseContent))
                    {
                        errorResponse = JsonSerializer.Deserialize<MiddlewareErrorResponse>(responseContent, _jsonOptions);
                    }
                }
                catch (JsonException)
                {
                    // When the error body is not valid JSON, its raw text becomes the message and
                    // the other two fields are "unknown".
                    errorResponse = new MiddlewareErrorResponse(
                        responseContent ?? response.ReasonPhrase ?? "Unknown error",
                        "unknown",
                        "unknown");
                }

                return (default, response.StatusCode, errorResponse);
            }

            TResponse? data = default;
            // For a string TResponse the raw text is returned without JSON parsing, so a body of
            // ok yields "ok" instead of a JsonException.
            if (!string.IsNullOrEmpty(responseContent) && typeof(TResponse) != typeof(string))
            {
                data = JsonSerializer.Deserialize<TResponse>(responseContent, jsonOptions ?? _jsonOptions);
            }
            else if (typeof(TResponse) == typeof(string))
            {
                data = (TResponse)(object)responseContent!;
            }

            return (data, response.StatusCode, null);
        }
        catch (HttpRequestException ex)
        {
            throw new MiddlewareClientException(
                $"HTTP request failed: {ex.Message}",
                HttpStatusCode.ServiceUnavailable,
                endpoint);
        }
        catch (TaskCanceledException ex) when (!cancellationToken.IsCancellationRequested)
        {
            throw new MiddlewareClientException(
                $"Request timeout: {ex.Message}",
                HttpStatusCode.RequestTimeout,
                endpoint);
        }
    }

    public Task<TResponse> PostAsync<TRequest, TResponse>(string endpoint, TRequest request, JsonSerializerOptions? jsonOptions = null, CancellationToken ct = default)
    {
        return SendRequestAsync<TRequest, TResponse>(HttpMethod.Post, endpoint, request, jsonOptions, ct);
    }

    private MiddlewareErrorException BuildException(
        MiddlewareErrorResponse? error,
        HttpStatusCode statusCode,
        string endpoint)
    {
        // The server's message takes priority; otherwise the text names the status, e.g. "HTTP
        // request failed with status code NotFound".
        var message = error?.Message ?? $"HTTP request failed with status code {statusCode}";

        // 401 and 403 get the authorization subtype, which is built without the endpoint.
        if (statusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
        {
            return new MiddlewareAuthorizationException(message, statusCode, error);
        }

        return new MiddlewareErrorException(message, statusCode, error, endpoint);
    }
}
