/*
 * Wraps an HttpClient to send JSON requests with a bearer token and turn each response into a
 * result object carrying data or error messages instead of throwing. Every request reads the
 * current token, and a 401 from any request signals a background loop, started by the first
 * successful login, that renews the token. That loop shares the token field and the semaphore with
 * the request methods and runs until Dispose cancels the lifetime source. Login methods must
 * succeed once before requests carry a token.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using TelreRex.Enterprise.SDK.API;
using static TelreRex.Enterprise.SDK.API.AuthenticationApi;
using TelreRex.Enterprise.SDK.Properties.PublishProfiles;

namespace TelreRex.Enterprise.SDK.Core;

internal sealed class HttpClientInternal : IDisposable
{
    /// <summary>
    /// Back-off waits after failed renewals, picked by attempt count: 10 s, 30 s, then 100 s for
    /// every later failure.
    /// </summary>
    private static readonly TimeSpan[] ReloginIntervals =
    [
        TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(100)
    ];

    private readonly string _applicationJson = "application/json";
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerOptions _options;
    /// <summary>
    /// Cancelled by Dispose; it stops the renewal loop and tells Dispose whether it already ran.
    /// </summary>
    private readonly CancellationTokenSource _lifetime;
    private readonly ILogger _logger;
    /// <summary>
    /// Starts at 0 with a maximum of 1, so it holds at most one pending request to log in again;
    /// the renewal loop consumes it.
    /// </summary>
    private readonly SemaphoreSlim _refreshTokenWaitEvent = new(0, 1);
    /// <summary>
    /// Written by login and by the renewal loop, read for each request's Authorization header; null
    /// until the first successful login.
    /// </summary>
    private string? _currentToken;
    private Task? _refreshTokenTask;

    internal HttpClientInternal(HttpClient httpClient, ILogger logger)
    {
        _lifetime = new CancellationTokenSource();
        _logger = logger;

        _httpClient = httpClient;
        _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(_applicationJson));

        // Omits null properties when writing, matches property names case-insensitively when
        // reading and reads and writes enums as names.
        _options = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            PropertyNameCaseInsensitive = true,
        };
        _options.Converters.Add(new JsonStringEnumConverter());
    }

    public HttpClientInternal(HttpMessageHandler httpMessageHandler, ILogger logger)
        : this(new HttpClient(httpMessageHandler), logger)
    {
    }

    public void Dispose()
    {
        // A second call returns here because the first call already cancelled the source.
        if (_lifetime.IsCancellationRequested)
        {
            return;
        }

        _lifetime.Cancel();
        _httpClient.Dispose();
        _lifetime.Dispose();
    }

    public bool TryGetCurrentToken(out string token)
    {
        // Yields an empty string and false when no login has succeeded yet.
        token = _currentToken ?? string.Empty;
        return _currentToken != null;
    }

    public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
    {
        try
        {
            using var streamRequest = new HttpRequestMessage(HttpMethod.Get, uri);
            streamRequest.Headers.Authorization = CreateAuthorization();
            // ResponseHeadersRead lets the body be read as it arrives, and the response stays
            // undisposed on success so the returned stream remains readable.
            var response = await _httpClient.SendAsync(streamRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (response.IsSuccessStatusCode is false)
            {
                var message = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                response.Dispose();
                throw new HttpRequestException(message, null, response.StatusCode);
            }

            return await response.Content.ReadAsStreamAsync(cancellationToken);
        }
        catch (HttpRequestException exception)
        {
            if (exception.StatusCode is HttpStatusCode.Unauthorized)
            {
                // A 401 wakes the refresh loop. The semaphore has a maximum count of 1, so a
                // second signal before the loop consumes the first is dropped.
                SignalRefresh();
            }

            // Only HttpRequestException is logged here; cancellation exceptions pass straight to
            // the caller.
            _logger.LogError(exception, exception.Message);
            throw;
        }
    }

    public Task<WebRequiredResult<TResponse>> GetRequiredAsync<TResponse>(Uri uri, CancellationToken cancellationToken)
    {
        // The request type is object with a null request, which skips the null-request check in
        // the core RequestAsync.
        return RequestAsync<object, TResponse>(uri, null, HttpMethod.Get, cancellationToken);
    }

    public Task<WebRequiredResult<TResponse>> PostRequiredAsync<TRequest, TResponse>(Uri uri, TRequest request,
        CancellationToken cancellationToken)
    {
        return RequestAsync<TRequest, TResponse>(uri, request, HttpMethod.Post, cancellationToken);
    }

    public Task<WebRequiredResult<TResponse>> PostRequiredAsync<TResponse>(Uri uri, CancellationToken cancellationToken)
    {
        return RequestAsync<object, TResponse>(uri, null, HttpMethod.Post, cancellationToken);
    }

    public Task<WebOperationResult> PostOperationAsync<TRequest>(Uri uri, TRequest request,
        CancellationToken cancellationToken)
    {
        return RequestAsync(uri, request, HttpMethod.Post, cancellationToken);
    }

    public Task<WebOperationResult> PostOperationAsync(Uri uri, CancellationToken cancellationToken)
    {
        return RequestAsync<object>(uri, null, HttpMethod.Post, cancellationToken);
    }

    public Task<WebOperationResult> PutAsync<TRequest>(Uri uri, TRequest request, CancellationToken cancellationToken)
    {
        return RequestAsync(uri, request, HttpMethod.Put, cancellationToken);
    }

    public Task<WebOperationResult> PatchAsync(Uri uri, CancellationToken cancellationToken)
    {
        return RequestAsync<object>(uri, null, HttpMethod.Patch, cancellationToken);
    }

    public Task<WebOperationResult> PatchAsync<TRequest>(Uri uri, TRequest request, CancellationToken cancellationToken)
    {
        return RequestAsync(uri, request, HttpMethod.Patch, cancellationToken);
    }

    public Task<WebOperationResult> DeleteAsync(Uri uri, CancellationToken cancellationToken)
    {
        return RequestAsync<object>(uri, null, HttpMethod.Delete, cancellationToken);
    }

    public Task<WebRequiredResult<string>> LoginAsync(Uri loginUri, Uri refreshTokenUri, Credentials credentials,
        IReporter reporter, CancellationToken cancellationToken)
    {
        // The delegate is kept by the renewal loop and reused for full logins, so the credentials
        // passed to the first successful login are the ones used later.
        return LoginAsync(refreshTokenUri, async cancel =>
            await PostRequiredAsync<Credentials, string>(loginUri, credentials, cancel), reporter, cancellationToken);
    }

    public Task<WebRequiredResult<string>> LoginAsDomainMemberAsync(Uri loginUri, Uri refreshTokenUri, IReporter reporter,
        CancellationToken cancellationToken)
    {
        return LoginAsync(refreshTokenUri, async cancel =>
            await PostRequiredAsync<string>(loginUri, cancel), reporter, cancellationToken);
    }

    public async Task<LoginResult> LoginAsNvrAsync(Uri loginUri, Uri refreshTokenUri, NvrLoginRequest loginRequest, 
        IReporter reporter, CancellationToken cancellationToken)
    {
        var result = await LoginAsync(refreshTokenUri, async cancel =>
            await PostRequiredAsync<NvrLoginRequest, string>(loginUri, loginRequest, cancel), reporter, cancellationToken);
        // A 404 from the login endpoint becomes a NotFound result so callers can tell it apart
        // from other failures.
        if (result.TryGetResult(out var token, out var errors) is false)
        {
            return result.StatusCode is HttpStatusCode.NotFound
                ? LoginResult.OnNotFound(errors)
                : LoginResult.OnFailure(errors);
        }
        
        return LoginResult.OnSuccess(token);
    }

    private async Task<WebRequiredResult<string>> LoginAsync(Uri refreshTokenUri,
        Func<CancellationToken, Task<WebRequiredResult<string>>> postLoginAsync, IReporter reporter,
        CancellationToken cancellationToken)
    {
        var result = await postLoginAsync(cancellationToken);
        if (result.TryGetResult(out var token, out var errors))
        {
            // A token whose expiry cannot be read is rejected, and the token field is left
            // unchanged.
            if (TryReadExpireInterval(token, out var interval, reporter))
            {
                _currentToken = token;
                // The default header is set only here; the renewal loop updates just the token
                // field, which the per-request header reads.
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The ??= starts the loop only after the first successful login; later logins
                // reuse it along with the refresh address and login delegate captured by that
                // first call.
                _refreshTokenTask ??= SafeRunTask(() => RefreshTokenAsync(interval), _lifetime.Token);
                return WebRequiredResult<string>.OnSuccess(token, result.StatusCode);
            }

            return WebRequiredResult<string>.OnFailure(new[] { "ExpireInterval read error." }, result.StatusCode);
        }

        return WebRequiredResult<string>.OnFailure(errors, result.StatusCode);

        async Task RefreshTokenAsync(TimeSpan interval)
        {
            var index = 0u;
            while (_lifetime.IsCancellationRequested is false)
            {
                try
                {
                    var stopwatch = Stopwatch.StartNew();
                    // Returns false when the interval passes, which leads to a plain refresh, or
                    // true when a 401 released the semaphore. A 401 recorded before the loop
                    // started makes the first wait return true at once.
                    var releaseResult = await _refreshTokenWaitEvent.WaitAsync(interval, _lifetime.Token);
                    if (releaseResult)
                    {
                        // After a 401 the loop waits until at least 10 seconds have passed since
                        // the wait began, so repeated 401s cannot start logins back to back.
                        var timeout = GetReloginInterval(0);
                        if (stopwatch.Elapsed < timeout)
                        {
                            await Task.Delay(timeout - stopwatch.Elapsed, _lifetime.Token);
                        }

                        // Index 1 makes this attempt a full login instead of a token refresh.
                        index = 1;
                    }

                    // Caps each attempt at 8 seconds. RequestAsync catches the resulting
                    // cancellation and returns a failed result, so only lifetime cancellation in
                    // the waits ends the loop.
                    using var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(8));
                    using var cancelSource = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeoutSource.Token);
                    // This reassigns the enclosing method's result variable. Index 0 calls the
                    // refresh endpoint with the current token; any higher index repeats the
                    // original login.
                    result = index == 0
                        ? await PostRequiredAsync<string>(refreshTokenUri, cancelSource.Token)
                        : await postLoginAsync(cancelSource.Token);
                    if (result.TryGetResult(out var refreshedToken, out _)
                        && TryReadExpireInterval(refreshedToken, out var tokenExpirationTimeout, reporter))
                    {
                        _currentToken = refreshedToken;
                        interval = tokenExpirationTimeout;
                        // A success resets to plain refreshes, scheduled at two thirds of the new
                        // token's remaining lifetime.
                        index = 0;
                    }
                    else
                    {
                        // Failure trace: refresh fails at index 0, so wait 10 s and set index 1;
                        // the login fails, so wait 30 s and set index 2; next 100 s and index 3;
                        // after that 100 s each time.
                        interval = GetReloginInterval(index);
                        index++;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Reached when Dispose cancels the lifetime token during a wait or delay,
                    // which ends the loop.
                    break;
                }
                catch (Exception exception)
                {
                    reporter.RefreshTokenError(exception);
                    interval = GetReloginInterval(index);
                    index++;
                }
            }
        }
    }

    private static bool TryReadExpireInterval(string jwtToken, out TimeSpan interval, IReporter reporter)
    {
        try
        {
            var jwtSecurityTokenHandler = new JwtSecurityTokenHandler();
            // ReadToken only parses the JWT; it does not check its signature.
            var token = jwtSecurityTokenHandler.ReadToken(jwtToken);
            // Renews at two thirds of the remaining lifetime: a token expiring in 30 minutes gives
            // 20 minutes.
            interval = (token.ValidTo - DateTime.UtcNow) * 2d / 3d;
            return true;
        }
        catch (Exception exception)
        {
            reporter.ParseTokenError(exception);
            interval = TimeSpan.MaxValue;
            return false;
        }
    }

    /// <summary>Silently stops its execution if the <see cref="Task.Run(Func{Task}, CancellationToken)" /> throws an <see cref="OperationCanceledException" />.</summary>
    private static Task SafeRunTask(Func<Task> action, CancellationToken cancellationToken)
    {
        try
        {
            // The lifetime token keeps the loop from starting if the client has already been
            // disposed.
            return Task.Run(action, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            return Task.CompletedTask;
        }
    }

    private async Task<WebRequiredResult<TResponse>> RequestAsync<TRequest, TResponse>(Uri uri, TRequest? request,
        HttpMethod httpMethod, CancellationToken cancellationToken)
    {
        // Typed requests need a body, so a 204 is turned into a failure carrying the deserialize
        // error.
        return await RequestAsync<TRequest, TResponse>(uri, request, httpMethod, errors =>
        {
            _logger.LogError(Resource.EmptyResponseForLogger, httpMethod.Method, uri, (int)HttpStatusCode.NoContent,
                typeof(TResponse));
            errors.Add(Resource.ResponseDeserializeErrorForUser);
            return WebRequiredResult<TResponse>.OnFailure(errors, HttpStatusCode.NoContent);
        }, cancellationToken);
    }

    private async Task<WebOperationResult> RequestAsync<TRequest>(Uri uri, TRequest? request, HttpMethod httpMethod,
        CancellationToken cancellationToken)
    {
        // Operations need no body, so a 204 counts as success with the value true.
        return await RequestAsync<TRequest, bool>(uri, request, httpMethod,
            _ => WebRequiredResult<bool>.OnSuccess(true, HttpStatusCode.NoContent), cancellationToken);
    }

    private async Task<WebRequiredResult<TResponse>> RequestAsync<TRequest, TResponse>(Uri uri, TRequest? request,
        HttpMethod httpMethod, Func<List<string>, WebRequiredResult<TResponse>> on204_NoContent,
        CancellationToken cancellationToken)
    {
        var errors = new List<string>();
        // Проверка на null не распространяется на ссылочные типы, которые по умолчанию разрешают null.
        if (typeof(TRequest) != typeof(object) && request is null) // object - значит Request не требуется
        {
            _logger.LogError(Resource.NullSendForbiddenForLogger, httpMethod.Method, uri, typeof(TRequest));
            errors.Add(Resource.RequestSendErrorForUser);
            return WebRequiredResult<TResponse>.OnFailure(errors);
        }

        HttpContent? httpContent = null;
        // object - значит Request не требуется
        if (request is not null && TrySerialize(request, out httpContent, out var serializeException) is false)
        {
            _logger.LogError(serializeException, Resource.SerializeErrorForLogger, httpMethod.Method, uri, typeof(TRequest));
            errors.Add(Resource.RequestSendErrorForUser);
            return WebRequiredResult<TResponse>.OnFailure(errors);
        }

        var httpRequestMessage = new HttpRequestMessage(httpMethod, uri)
        {
            Content = httpContent,
        };
        httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(_applicationJson));
        // Read per request so a token swapped by the renewal loop is used without touching the
        // client's default headers.
        httpRequestMessage.Headers.Authorization = CreateAuthorization();
        try
        {
            using var responseMessage = await _httpClient.SendAsync(httpRequestMessage, cancellationToken);
            if (responseMessage.IsSuccessStatusCode)
            {
                if (responseMessage.StatusCode is HttpStatusCode.NoContent)
                {
                    // The caller-supplied handler decides whether an empty 204 is success or
                    // failure.
                    return on204_NoContent(errors);
                }

                var response = await responseMessage.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                // A success status with an empty body is a failure for typed results.
                if (string.IsNullOrEmpty(response))
                {
                    _logger.LogError(Resource.EmptyResponseForLogger, httpMethod.Method, uri, (int)responseMessage.StatusCode, typeof(TResponse));
                    errors.Add(Resource.ResponseDeserializeErrorForUser);
                    return WebRequiredResult<TResponse>.OnFailure(errors, responseMessage.StatusCode);
                }

                if (TryDeserialize<TResponse>(response, httpMethod, uri, out var result) is false)
                {
                    errors.Add(Resource.ResponseDeserializeErrorForUser);
                    return WebRequiredResult<TResponse>.OnFailure(errors, responseMessage.StatusCode);
                }

                return WebRequiredResult<TResponse>.OnSuccess(result, responseMessage.StatusCode);
            }

            if (responseMessage.StatusCode is HttpStatusCode.Unauthorized)
            {
                // The 401 is still reported as a failure to this caller; only later requests
                // benefit from the renewed token.
                SignalRefresh();
            }

            errors.AddRange(await ConvertResponseToListErrorAsync(responseMessage, httpMethod, uri, cancellationToken));
            return WebRequiredResult<TResponse>.OnFailure(errors, responseMessage.StatusCode);
        }
        catch (Exception exception)
        {
            if (exception is HttpRequestException { StatusCode: HttpStatusCode.Unauthorized })
            {
                SignalRefresh();
            }

            // Exceptions, including cancellation and timeout, are turned into a single user
            // message rather than rethrown.
            errors.Add(AnalysisException(exception));
            return WebRequiredResult<TResponse>.OnFailure(errors);
        }
    }

    private bool TrySerialize<TRequest>(TRequest request, [NotNullWhen(true)] out HttpContent? httpContent,
        [NotNullWhen(false)] out Exception? exception)
    {
        try
        {
            var content = JsonSerializer.Serialize(request, _options);
            httpContent = new StringContent(content, Encoding.UTF8, _applicationJson);
            exception = null;
            return true;
        }
        catch (Exception e)
        {
            httpContent = null;
            exception = e;
            return false;
        }
    }

    private bool TryDeserialize<TResponse>(string json, HttpMethod httpMethod, Uri uri,
        [NotNullWhen(true)] out TResponse? result)
    {
        try
        {
            result = JsonSerializer.Deserialize<TResponse>(json, _options);
            // A body of "null" deserializes to null and is treated as a failure.
            if (result == null)
            {
                _logger.LogError(Resource.SDK_DeserializeErrorTemplate, httpMethod.Method, uri);
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            result = default;
            _logger.LogError(e, Resource.SDK_DeserializeErrorTemplate, httpMethod.Method, uri);
            return false;
        }
    }

    private async Task<IReadOnlyList<string>> ConvertResponseToListErrorAsync(HttpResponseMessage response,
        HttpMethod httpMethod, Uri uri, CancellationToken cancellationToken)
    {
        // Fallback message built from the status line, for example "500 Internal Server Error".
        var errorRequestForUser = $"{(int)response.StatusCode} {response.ReasonPhrase}";
        var content = await response.Content.ReadAsStringAsync(cancellationToken);
        // An empty body gets a status-specific message: a fixed authorization message for 401, a
        // formatted forbidden message for 403, otherwise the status line.
        if (content == string.Empty)
        {
            _logger.LogError(errorRequestForUser, httpMethod, uri);
            if (response.StatusCode is HttpStatusCode.MethodNotAllowed)
            {
                return new[] { errorRequestForUser };
            }

            if (response.StatusCode is HttpStatusCode.Unauthorized)
            {
                return new[] { Resource.AuthorizationError };
            }
            
            if (response.StatusCode is HttpStatusCode.Forbidden)
            {
                return new[] { string.Format(Resource.Forbidden, httpMethod, uri) };
            }

            return new[] { errorRequestForUser };
        }

        // A non-empty body is read as a JSON array of strings, for example ["a","b"] yields two
        // errors; anything else falls back to the status line.
        if (TryDeserialize<IReadOnlyList<string>>(content, httpMethod, uri, out var errors))
        {
            return errors;
        }

        _logger.LogError(errorRequestForUser, httpMethod, uri);
        return new[] { errorRequestForUser };
    }

    private string AnalysisException(Exception exception)
    {
        switch (exception)
        {
            case HttpRequestException httpRequestException:
                _logger.LogError(httpRequestException, httpRequestException.Message);
                return Resource.ServerConnectionError;
            // Timeouts from HttpClient and caller cancellation both arrive here and get the same
            // timeout message.
            case OperationCanceledException canceledException:
                _logger.LogError(canceledException, Resource.TimeoutRequest);
                return Resource.TimeoutRequest;
            default:
                _logger.LogError(exception, Resource.ErrorRequestForUser);
                return Resource.ErrorRequestForUser;
        }
    }

    private AuthenticationHeaderValue? CreateAuthorization()
    {
        var token = _currentToken;
        // Null leaves the request without its own Authorization header.
        return token is null ? null : new AuthenticationHeaderValue("Bearer", token);
    }

    /// <summary>
    /// Called from every path that sees a 401; wakes the renewal loop so it logs in again.
    /// </summary>
    private void SignalRefresh()
    {
        try
        {
            _refreshTokenWaitEvent.Release();
        }
        catch (SemaphoreFullException)
        {
            // A signal is already pending for the refresh loop.
        }
    }

    /// <summary>
    /// Attempt counts past the table's end stay on its last entry, for example attempt 7 gives 100
    /// s.
    /// </summary>
    private static TimeSpan GetReloginInterval(uint @try)
    {
        if (@try >= ReloginIntervals.Length)
        {
            return ReloginIntervals[^1];
        }

        return ReloginIntervals[@try];
    }
}
