using System.Net.Http.Json;
using System.Text.Json;

namespace LicenseServer;

/// <summary>
/// Sends a JSON body (none when null) and reads the JSON reply; a failure status becomes an
/// ApiResult holding the reply's text as the error.
/// </summary>
public static class HttpClientExtensions
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    public static async Task<ApiResult<TResponse>> SendAsync<TRequest, TResponse>(this HttpClient httpClient, Uri uri,
        HttpMethod method, TRequest? body, CancellationToken cancellationToken)
    {
        using var response = await SendRequestAsync(httpClient, uri, method, body, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiResult<TResponse>(response.StatusCode, default, await ReadErrorAsync(response, cancellationToken));
        }

        var value = await response.Content.ReadFromJsonAsync<TResponse>(JsonOptions, cancellationToken);
        return new ApiResult<TResponse>(response.StatusCode, value, null);
    }

    public static async Task<ApiResult> SendAsync<TRequest>(this HttpClient httpClient, Uri uri, HttpMethod method,
        TRequest? body, CancellationToken cancellationToken)
    {
        using var response = await SendRequestAsync(httpClient, uri, method, body, cancellationToken);
        return new ApiResult(response.StatusCode,
            response.IsSuccessStatusCode ? null : await ReadErrorAsync(response, cancellationToken));
    }

    private static async Task<HttpResponseMessage> SendRequestAsync<TRequest>(HttpClient httpClient, Uri uri,
        HttpMethod method, TRequest? body, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, uri);
        if (body is not null)
        {
            request.Content = JsonContent.Create(body, options: JsonOptions);
        }

        return await httpClient.SendAsync(request, cancellationToken);
    }

    private static async Task<string> ReadErrorAsync(HttpResponseMessage response, CancellationToken cancellationToken)
    {
        var text = await response.Content.ReadAsStringAsync(cancellationToken);
        return string.IsNullOrEmpty(text) ? response.ReasonPhrase ?? response.StatusCode.ToString() : text;
    }
}
