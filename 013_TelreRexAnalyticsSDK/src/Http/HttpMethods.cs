using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// Sends the requests of the API classes through one HttpClient. A route is resolved against
/// RequestParameters.ServerAddress; a ServerUser in the parameters signs the request with Basic,
/// any other user with the bearer set by SetBearer. RequestParameters.Timeout bounds each request.
/// A 401 throws NotAuthException, a timeout HttpTimeoutException and an unreachable server
/// ConnectFailureException. Otherwise the bool methods return whether the status was a success,
/// the typed methods throw HttpSendErrorException on a failed status, and the WithThrow methods
/// turn the server's error message into the exception that its code names.
/// </summary>
public class HttpMethods
{
    private const string JsonMediaType = "application/json";

    private readonly HttpClient _httpClient;
    private volatile Bearer? _bearer;

    public HttpMethods() : this(CreateDefaultHttpClient())
    {
    }

    public HttpMethods(HttpClient httpClient)
    {
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    }

    public Bearer? Bearer => _bearer;

    /// <summary>
    /// A client with no timeout of its own: requests are bounded by their parameters, streams by
    /// their caller's token.
    /// </summary>
    public static HttpClient CreateDefaultHttpClient() => new() { Timeout = Timeout.InfiniteTimeSpan };

    public void SetBearer(Bearer? bearer) => _bearer = bearer;

    public async Task<TResponse?> JsonGetAsync<TResponse>(string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(HttpMethod.Get, route, null, parameters, cancellationToken).ConfigureAwait(false);
        return await ReadAsync<TResponse>(response, settings, false).ConfigureAwait(false);
    }

    /// <summary>
    /// A GET that carries the request as its JSON body.
    /// </summary>
    public async Task<TResponse?> JsonGetAsync<TRequest, TResponse>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(HttpMethod.Get, route, ToContent(request, settings), parameters, cancellationToken).ConfigureAwait(false);
        return await ReadAsync<TResponse>(response, settings, false).ConfigureAwait(false);
    }

    public Task<bool> JsonPostAsync<TRequest>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        SucceedsAsync(HttpMethod.Post, route, ToContent(request, settings), parameters, cancellationToken);

    public Task<TResponse?> JsonPostAsync<TRequest, TResponse>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        ExchangeAsync<TResponse>(HttpMethod.Post, route, ToContent(request, settings), parameters, settings, false, cancellationToken);

    public Task<TResponse?> JsonPostWithThrowAsync<TRequest, TResponse>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        ExchangeAsync<TResponse>(HttpMethod.Post, route, ToContent(request, settings), parameters, settings, true, cancellationToken);

    public Task<TResponse?> JsonPostWithoutContentAsync<TResponse>(string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        ExchangeAsync<TResponse>(HttpMethod.Post, route, null, parameters, settings, false, cancellationToken);

    public Task<bool> PostAsync(string route, RequestParameters parameters, CancellationToken cancellationToken) =>
        SucceedsAsync(HttpMethod.Post, route, null, parameters, cancellationToken);

    public Task<bool> JsonPutAsync<TRequest>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        SucceedsAsync(HttpMethod.Put, route, ToContent(request, settings), parameters, cancellationToken);

    public Task<TResponse?> JsonPutAsync<TRequest, TResponse>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        ExchangeAsync<TResponse>(HttpMethod.Put, route, ToContent(request, settings), parameters, settings, false, cancellationToken);

    public Task JsonPutWithThrowAsync<TRequest>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        ExchangeAsync<object>(HttpMethod.Put, route, ToContent(request, settings), parameters, settings, true, cancellationToken);

    public Task<TResponse?> JsonPatchAsync<TRequest, TResponse>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        ExchangeAsync<TResponse>(HttpMethod.Patch, route, ToContent(request, settings), parameters, settings, false, cancellationToken);

    public Task<bool> HttpDeleteAsync(string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        SucceedsAsync(HttpMethod.Delete, route, null, parameters, cancellationToken);

    public Task<bool> JsonDeleteWithoutContentAsync(string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        SucceedsAsync(HttpMethod.Delete, route, null, parameters, cancellationToken);

    public Task<bool> JsonDeleteAsync<TRequest>(TRequest request, string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        SucceedsAsync(HttpMethod.Delete, route, ToContent(request, settings), parameters, cancellationToken);

    public Task DeleteWithThrowAsync(string route, RequestParameters parameters, JsonSerializerSettings settings, CancellationToken cancellationToken) =>
        ExchangeAsync<object>(HttpMethod.Delete, route, null, parameters, settings, true, cancellationToken);

    /// <summary>
    /// The body as text, whatever the status but 401.
    /// </summary>
    public async Task<string?> GetAsStringAsync(string route, RequestParameters parameters, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(HttpMethod.Get, route, null, parameters, cancellationToken).ConfigureAwait(false);
        return await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// A GET of an absolute address, signed with the bearer only.
    /// </summary>
    public async Task<string> HttpGetStringAsync(Uri address, TimeSpan timeout, CancellationToken cancellationToken)
    {
        var parameters = new RequestParameters { ServerAddress = address, Timeout = timeout, User = null };
        using var response = await SendAsync(HttpMethod.Get, address.ToString(), null, parameters, cancellationToken).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            throw new HttpSendErrorException(response.StatusCode);
        return await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
    }

    private async Task<bool> SucceedsAsync(HttpMethod method, string route, HttpContent? content, RequestParameters parameters, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(method, route, content, parameters, cancellationToken).ConfigureAwait(false);
        return response.IsSuccessStatusCode;
    }

    private async Task<TResponse?> ExchangeAsync<TResponse>(HttpMethod method, string route, HttpContent? content, RequestParameters parameters,
        JsonSerializerSettings settings, bool throwServerError, CancellationToken cancellationToken)
    {
        using var response = await SendAsync(method, route, content, parameters, cancellationToken).ConfigureAwait(false);
        return await ReadAsync<TResponse>(response, settings, throwServerError).ConfigureAwait(false);
    }

    private static async Task<TResponse?> ReadAsync<TResponse>(HttpResponseMessage response, JsonSerializerSettings settings, bool throwServerError)
    {
        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            if (throwServerError && TryReadError(body, out var error))
                throw ToException(error);
            throw new HttpSendErrorException(body, response.StatusCode);
        }
        return string.IsNullOrWhiteSpace(body) ? default : JsonConvert.DeserializeObject<TResponse>(body, settings);
    }

    private static bool TryReadError(string body, out ErrorMessage error)
    {
        error = null!;
        try
        {
            error = JsonConvert.DeserializeObject<ErrorMessage>(body)!;
        }
        catch (JsonException)
        {
            return false;
        }
        return error != null;
    }

    private static Exception ToException(ErrorMessage error)
    {
        string message = error.ErrorDescription ?? error.ErrorCode.ToString();
        return error.ErrorCode switch
        {
            ExceptionEnum.PersonAlreadyExist => new PersonAlreadyExistException(message),
            ExceptionEnum.InvalidPhoto => new InvalidPhotoDataException(message),
            ExceptionEnum.ManyFaces => new TooManyFacesException(message),
            ExceptionEnum.CarInParking => new CarAlreadyInParkingException(message),
            ExceptionEnum.ReportLicenseMiss => new ReportLicenseMissException(message),
            ExceptionEnum.KafkaSettingsError => new KafkaSettingsErrorException(message),
            ExceptionEnum.SessionIsRunning => new UpdateRunningConditionException(message),
            _ => new UnknownHttpApiException(message)
        };
    }

    private static StringContent? ToContent<TRequest>(TRequest request, JsonSerializerSettings settings) =>
        new(JsonConvert.SerializeObject(request, settings), Encoding.UTF8, JsonMediaType);

    private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string route, HttpContent? content, RequestParameters parameters, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, new Uri(parameters.ServerAddress, route)) { Content = content };
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonMediaType));
        request.Headers.Authorization = parameters.User is ServerUser user
            ? user.GetAuthenticationHeaderValue()
            : _bearer?.GetAuthenticationHeaderValue();

        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        if (parameters.Timeout > TimeSpan.Zero)
            timeout.CancelAfter(parameters.Timeout);
        HttpResponseMessage response;
        try
        {
            response = await _httpClient.SendAsync(request, timeout.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            throw new HttpTimeoutException($"The server did not answer within {parameters.Timeout}");
        }
        catch (HttpRequestException exception)
        {
            throw new ConnectFailureException(exception.Message);
        }
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            response.Dispose();
            throw new NotAuthException("Unauthorized");
        }
        return response;
    }
}
