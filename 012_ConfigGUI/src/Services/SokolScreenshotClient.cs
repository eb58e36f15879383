/*
 * Talks to a device's HTTP API to fetch a snapshot image and its list of detectors, authenticating
 * with a token obtained by posting credentials to /API/Login. Every public fetch goes through
 * SendAuthorizedGetAsync. That method takes a token from a per-endpoint cache or logs in, sends
 * the GET with a "token" header, logs any failure, drops the cached token on 401, and then throws
 * for a non-success status. Detector JSON is read leniently into SokolDetectorInfo entries,
 * skipping malformed and duplicate ones. A single HttpClient serves all calls and is released by
 * Dispose.
 */
using TelreRex.Analytics.Core;

using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using ConfigGUI.Model.Video;

namespace ConfigGUI.Services;

internal sealed class SokolScreenshotClient : IDisposable
{
    /// <summary>
    /// Tokens count as valid for this fixed span from the moment the client stored them; no expiry
    /// is read from the server, so a token rejected earlier is only dropped through the 401 path.
    /// </summary>
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromMinutes(10);
    /// <summary>
    /// Response bodies longer than this many characters are cut before being written to the debug
    /// log.
    /// </summary>
    private const int MaxResponseLogLength = 256;
    /// <summary>
    /// The key is only "ip:port", so credentials are not part of it: a token obtained with one
    /// login is reused for any other login to the same endpoint until it expires or a 401 removes
    /// it.
    /// </summary>
    private readonly ConcurrentDictionary<string, (string Token, DateTimeOffset IssuedAtUtc, DateTimeOffset ExpiresAtUtc)> _tokenCache = new();
    private readonly HttpClient _httpClient;

    public SokolScreenshotClient()
    {
        // Requests go directly to the device without a proxy; the 10-second timeout applies to
        // each SendAsync, and when it elapses the call fails with TaskCanceledException.
        _httpClient = new HttpClient(new HttpClientHandler { UseProxy = false })
        {
            Timeout = TimeSpan.FromSeconds(10)
        };
    }

    /// <summary>
    /// When snapshotUrl is given it replaces the default URL, but ip and port still select the
    /// token cache entry and the login endpoint.
    /// </summary>
    public async Task<byte[]> GetScreenshotAsync(string ip, int port, string username, string password, string snapshotUrl = null)
    {
        var url = snapshotUrl ?? $"http://{ip}:{port}/snapshot";

        return await SendAuthorizedGetAsync(ip, port, username, password, url, "Snapshot request",
            static response => response.Content.ReadAsByteArrayAsync());
    }

    /// <summary>
    /// A body that is not JSON makes ParseDetectors throw JsonException; a non-success status has
    /// already thrown inside SendAuthorizedGetAsync.
    /// </summary>
    public async Task<IReadOnlyList<SokolDetectorInfo>> GetDetectorsAsync(string ip, int port, string username, string password)
    {
        var url = $"http://{ip}:{port}/API/cv";
        var responseText = await SendAuthorizedGetAsync(ip, port, username, password, url, "Detectors request",
            static response => response.Content.ReadAsStringAsync());

        return ParseDetectors(responseText);
    }
    
    /// <summary>
    /// Same request and parsing as GetDetectorsAsync, with address, port and credentials taken from
    /// the settings object.
    /// </summary>
    public async Task<IReadOnlyList<SokolDetectorInfo>> GetDetectors(CameraConnectionSettings cameraSettings)
    {
        var url = $"http://{cameraSettings.Address}:{cameraSettings.Port}/API/cv";
        var responseText = await SendAuthorizedGetAsync(cameraSettings.Address, cameraSettings.Port, cameraSettings.UserName, cameraSettings.Password, url, "Detectors request",
            static response => response.Content.ReadAsStringAsync());

        return ParseDetectors(responseText);
    }

    public void Dispose()
    {
        _httpClient.Dispose();
    }

    /// <summary>
    /// Returns the cached token while it is unexpired, otherwise logs in again. For example, a
    /// token stored at 12:00:00 is reused until 12:10:00, and a call at or after that time fetches
    /// a new one. A failed login returns null and caches nothing, so the next call tries to log in
    /// again. Two concurrent callers that both miss the cache each log in, and the later store
    /// overwrites the earlier one.
    /// </summary>
    private async Task<string?> GetValidTokenAsync(string ip, int port, string username, string password)
    {
        var cacheKey = BuildCacheKey(ip, port);
        var now = DateTimeOffset.UtcNow;

        if (_tokenCache.TryGetValue(cacheKey, out var cachedToken))
        {
            if (now < cachedToken.ExpiresAtUtc)
                return cachedToken.Token;

            // The expired entry is discarded before logging in, so a failed re-login leaves no
            // entry for this endpoint.
            _tokenCache.TryRemove(cacheKey, out _);
        }

        var token = await ObtainNewTokenAsync(ip, port, username, password);
        if (!string.IsNullOrEmpty(token))
        {
            var issuedAtUtc = DateTimeOffset.UtcNow;
            var expiresAtUtc = issuedAtUtc.Add(TokenLifetime);
            _tokenCache[cacheKey] = (token, issuedAtUtc, expiresAtUtc);

            Debug.WriteLine($"[Sokol] Obtained new token from {cacheKey}. Issued at {issuedAtUtc:O}, expires at {expiresAtUtc:O}.");
        }
        else
        {
            Debug.WriteLine($"[Sokol] Failed to obtain token from {cacheKey}.");
        }

        return token;
    }

    /// <summary>
    /// Posts the credentials as JSON with lowercase "username" and "password" properties and
    /// returns the "token" string from a successful response. Each handled failure is logged and
    /// yields null. Network errors and timeouts from SendAsync are not caught and propagate to the
    /// caller.
    /// </summary>
    private async Task<string?> ObtainNewTokenAsync(string ip, int port, string username, string password)
    {
        var cacheKey = BuildCacheKey(ip, port);
        var loginUrl = $"http://{ip}:{port}/API/Login";
        var loginData = new
        {
            username,
            password
        };

        var jsonContent = new StringContent(
            JsonSerializer.Serialize(loginData),
            Encoding.UTF8,
            "application/json");

        using var loginRequest = new HttpRequestMessage(HttpMethod.Post, loginUrl);
        loginRequest.Content = jsonContent;
        // This fixed header is sent only on the login request; authorized GETs send a "token"
        // header instead.
        loginRequest.Headers.Add("skipToken", "true");

        using var loginResponse = await _httpClient.SendAsync(loginRequest);
        if (loginResponse.IsSuccessStatusCode)
        {
            var responseText = await loginResponse.Content.ReadAsStringAsync();
            try
            {
                using var doc = JsonDocument.Parse(responseText);
                if (!doc.RootElement.TryGetProperty("token", out var tokenElement))
                {
                    Debug.WriteLine($"[Sokol] Login succeeded, but response has no token. endpoint={cacheKey}, url={loginUrl}, body={TrimForLog(responseText)}");
                    return null;
                }

                var token = tokenElement.GetString();
                // A token that is empty or only whitespace is treated the same as a missing one.
                if (string.IsNullOrWhiteSpace(token))
                {
                    Debug.WriteLine($"[Sokol] Login succeeded, but token is empty. endpoint={cacheKey}, url={loginUrl}");
                    return null;
                }

                return token;
            }
            catch (JsonException ex)
            {
                Debug.WriteLine($"[Sokol] Login response is not valid JSON. endpoint={cacheKey}, url={loginUrl}, body={TrimForLog(responseText)}");
                Debug.WriteLine(ex);
                return null;
            }
        }

        // Non-success login: the body is read through ReadResponseBodyAsync, so a failed read
        // still produces a log line.
        var responseBody = await ReadResponseBodyAsync(loginResponse);
        Debug.WriteLine($"[Sokol] Login failed. endpoint={cacheKey}, url={loginUrl}, status={(int)(loginResponse.StatusCode)} {loginResponse.StatusCode}, body={responseBody}");
        return null;
    }

    /// <summary>
    /// Sends the GET even when no token could be obtained, in which case the request goes out
    /// without a "token" header. The reader delegate runs inside the using scope, while the
    /// response content can still be read.
    /// </summary>
    private async Task<TResult> SendAuthorizedGetAsync<TResult>(
        string ip,
        int port,
        string username,
        string password,
        string url,
        string requestName,
        Func<HttpResponseMessage, Task<TResult>> readResponseAsync)
    {
        var cacheKey = BuildCacheKey(ip, port);
        var token = await GetValidTokenAsync(ip, port, username, password);

        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        if (!string.IsNullOrEmpty(token))
            request.Headers.Add("token", token);

        using var response = await _httpClient.SendAsync(request);
        if (!response.IsSuccessStatusCode)
        {
            // Logging runs before invalidation so that the log can still show the cached token's
            // issue and expiry times; swapping these two calls would always log the token as
            // already gone.
            await LogRequestFailureAsync(requestName, response, cacheKey, url, !string.IsNullOrEmpty(token));
            InvalidateCachedToken(response, cacheKey);
        }

        // Throws HttpRequestException for any non-success status after the logging above; no retry
        // happens here, even after a 401 has cleared the token.
        response.EnsureSuccessStatusCode();
        return await readResponseAsync(response);
    }

    /// <summary>
    /// Only a 401 drops the token: a 403 or 500 leaves the cached token in place until it expires.
    /// </summary>
    private void InvalidateCachedToken(HttpResponseMessage response, string cacheKey)
    {
        if (response.StatusCode != HttpStatusCode.Unauthorized)
            return;

        if (!_tokenCache.TryRemove(cacheKey, out _))
            return;

        Debug.WriteLine($"[Sokol] Token removed from cache due to 401. endpoint={cacheKey}, removedAt={DateTimeOffset.UtcNow:O}");
    }

    /// <summary>
    /// Labels a 401 as "Auth/token error" and every other status as "Request failed", then logs the
    /// trimmed body and, if one is cached, the token's issue and expiry times.
    /// </summary>
    private async Task LogRequestFailureAsync(
        string requestName,
        HttpResponseMessage response,
        string endpoint,
        string url,
        bool tokenWasSent)
    {
        var now = DateTimeOffset.UtcNow;
        var responseBody = await ReadResponseBodyAsync(response);
        var eventName = response.StatusCode == HttpStatusCode.Unauthorized
            ? "Auth/token error"
            : "Request failed";

        Debug.WriteLine(
            $"[Sokol] {requestName} failed. event={eventName}, endpoint={endpoint}, url={url}, " +
            $"status={(int)response.StatusCode} {response.StatusCode}, time={now:O}, body={responseBody}");

        if (_tokenCache.TryGetValue(endpoint, out var cachedToken))
        {
            Debug.WriteLine(
                $"[Sokol] Cached token at the time of failure. endpoint={endpoint}, " +
                $"issuedAt={cachedToken.IssuedAtUtc:O}, expiresAt={cachedToken.ExpiresAtUtc:O}, sentInHeader={tokenWasSent}. " +
                "Possible cause: immediate/secondary request after issuing a new token while access to the CV API is still not granted.");
        }
    }

    /// <summary>
    /// The ip and port joined by a colon; it is shared by the token cache and all log lines.
    /// </summary>
    private static string BuildCacheKey(string ip, int port) => $"{ip}:{port}";
    
    /// <summary>
    /// Accepts either a bare JSON array or an object with a "detectors" array; any other shape
    /// yields an empty list. For example,
    /// {"detectors":[{"type":"Face","isEnabled":true},{"type":"face"},{"x":1}]} yields a single
    /// enabled "Face" entry. The second item repeats the type ignoring case, and the third has no
    /// type.
    /// </summary>
    private static IReadOnlyList<SokolDetectorInfo> ParseDetectors(string responseText)
    {
        using var json    = JsonDocument.Parse(responseText);
        var       rootElement = json.RootElement;
        JsonElement? detectorsElement = rootElement.ValueKind switch
        {
            JsonValueKind.Array => rootElement,
            JsonValueKind.Object when rootElement.TryGetProperty("detectors", out var element)
                => element,
            _ => null
        };

        if (detectorsElement is not { ValueKind: JsonValueKind.Array } allDetectors) 
            return [];

        var result = new List<SokolDetectorInfo>();
        // Types are compared ignoring case, so the first occurrence of a type wins and later ones
        // are skipped.
        var seenTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var detectorElement in allDetectors.EnumerateArray())
        {
            if (!TryParseDetector(detectorElement, seenTypes, out var detector))
                continue;

            result.Add(detector);
        }

        return result;
    }

    /// <summary>
    /// Requires an object with a non-blank string "type". isEnabled is true only when the property
    /// is the JSON literal true, so "true" as a string, 1, or a missing property all give false.
    /// </summary>
    private static bool TryParseDetector(
        JsonElement detectorElement,
        ISet<string> seenTypes,
        out SokolDetectorInfo? detector)
    {
        detector = null;

        if (detectorElement.ValueKind != JsonValueKind.Object ||
            !detectorElement.TryGetProperty("type", out var typeElement) ||
            typeElement.ValueKind != JsonValueKind.String)
        {
            return false;
        }

        var detectorType = typeElement.GetString();
        if (string.IsNullOrWhiteSpace(detectorType) || !seenTypes.Add(detectorType))
            return false;

        var isEnabled = detectorElement.TryGetProperty("isEnabled", out var enabledElement) &&
                        (enabledElement.ValueKind == JsonValueKind.True || enabledElement.ValueKind == JsonValueKind.False) &&
                        enabledElement.GetBoolean();

        detector = new SokolDetectorInfo(detectorType, isEnabled);
        return true;
    }

    /// <summary>
    /// Never throws: any exception while reading the body becomes a placeholder naming the
    /// exception type.
    /// </summary>
    private static async Task<string> ReadResponseBodyAsync(HttpResponseMessage response)
    {
        try
        {
            var responseBody = await response.Content.ReadAsStringAsync();
            return TrimForLog(responseBody);
        }
        catch (Exception ex)
        {
            return $"<failed to read response body: {ex.GetType().Name}>";
        }
    }

    /// <summary>
    /// Null or whitespace gives "&lt;empty&gt;"; a 300-character body becomes its first 256
    /// characters followed by "...".
    /// </summary>
    private static string TrimForLog(string? responseBody)
    {
        if (string.IsNullOrWhiteSpace(responseBody))
            return "<empty>";

        return responseBody.Length <= MaxResponseLogLength
            ? responseBody
            : responseBody[..MaxResponseLogLength] + "...";
    }
}
