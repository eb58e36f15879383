/*
 * Fetches still images from a camera over HTTP, logging in for a token and reading the camera
 * version. InitializeConnection stores the shared HttpClient and starts a timer that runs
 * KeepAlive at once and then every 30 seconds. KeepAlive logs in when no token is held and then
 * reads /API/about, which also logs in again on a 401. The parsed version decides in GetImageAsync
 * whether a snapshot path is requested directly or the fixed /snapshot endpoint is used. Token,
 * CameraVersion and LastError are shared between the timer callback and image requests, and
 * failures surface as empty byte arrays plus a message in LastError rather than as exceptions.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace TelreRex.Analytics.Core;

public class CameraImageProvider : ICameraImageProvider
{
    private static readonly TimeSpan KeepAliveTime = TimeSpan.FromSeconds(30);

    private readonly string _userName;
    private readonly string _password;

    private Uri Address { get; }
    private Timer? _timer;
    private readonly CancellationTokenSource _keepAliveToken;

    private HttpClient? _client;

    private Version? CameraVersion { get; set; }

    private AboutCamera? AboutCamera { get; set; }

    /// <summary>
    /// Empty or unset until a login succeeds. Each request adds it as a "token" header only when it
    /// is non-empty.
    /// </summary>
    private string Token { get; set; }

    /// <summary>
    /// The comparison is false while CameraVersion is null, so the time-based API stays off until
    /// the about call has parsed a version. For example, 1.3.3 or 1.4 enable it, and 1.3.2 does
    /// not.
    /// </summary>
    private bool HasGetImageApi => CameraVersion >= Version.Parse("1.3.3");

    public string LastError { get; private set; } = "";

    public CameraImageProvider(Uri address, string userName, string password)
    {
        _userName = userName;
        _password = password;
        Address = address;
        _keepAliveToken = new CancellationTokenSource();
        LastError = "";
    }

    /// <summary>
    /// Runs on the timer thread. Catching everything matters because an exception escaping an async
    /// void method would be rethrown on the thread pool and can end the process.
    /// </summary>
    private async void KeepAlive(object? state)
    {
        try
        {
            // GetToken returns without effect if InitializeConnection has not yet set a client.
            if (string.IsNullOrWhiteSpace(Token)) await GetToken(_client, _keepAliveToken.Token);

            if (!string.IsNullOrWhiteSpace(Token)) await GetVersion(_client, _keepAliveToken.Token);
        }
        catch (TaskCanceledException)
        {
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            LastError = e.Message;
        }
    }

    private async Task GetVersion(HttpClient? client, CancellationToken cancellationToken)
    {
        if (client == null) return;

        var url = "http://" + Address.Host + "/API/about";
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        if (!string.IsNullOrEmpty(Token)) request.Headers.Add("token", Token);

        using var response = await client.SendAsync(request, cancellationToken);
        if (response.IsSuccessStatusCode)
        {
            response.EnsureSuccessStatusCode();
            var aboutStr = await response.Content.ReadAsStringAsync(cancellationToken);
            AboutCamera = JsonSerializer.Deserialize<AboutCamera>(aboutStr);
            if (AboutCamera != null)
            {
                // Only the first space-separated word is parsed, so "1.3.5 beta" gives 1.3.5. If
                // parsing fails, CameraVersion becomes null and the time-based API is switched
                // off.
                var versionStr = AboutCamera.Version.Split(' ')[0];
                Version.TryParse(versionStr, out var cameraVersion);
                CameraVersion = cameraVersion;
            }
        }

        // A 401 means the token was rejected, so it is cleared and a fresh login is tried at once
        // instead of waiting for the next timer tick.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            Token = "";
            await GetToken(client, cancellationToken);
        }
    }

    /// <summary>
    /// A non-success response leaves Token unchanged. Only cancellation is swallowed, so other
    /// errors reach the caller; KeepAlive records them in LastError.
    /// </summary>
    private async Task GetToken(HttpClient? client, CancellationToken cancellationToken)
    {
        if (client == null) return;

        try
        {
            var loginUrl = "http://" + Address.Host + "/API/Login";

            var loginData = new { login = _userName, password = _password };

            var jsonContent = new StringContent(JsonSerializer.Serialize(loginData), Encoding.UTF8,
                "application/json");


            using var loginRequest = new HttpRequestMessage(HttpMethod.Post, loginUrl);
            loginRequest.Content = jsonContent;
            loginRequest.Headers.Add("skipToken", "true");
            using var loginResponse = await client.SendAsync(loginRequest, cancellationToken);
                
            if (loginResponse.IsSuccessStatusCode)
            {
                var responseText = await loginResponse.Content.ReadAsStringAsync(cancellationToken);
                try
                {
                    using var doc = JsonDocument.Parse(responseText);
                    // A successful reply with a missing or blank token clears Token, so the next
                    // tick logs in again.
                    if (!doc.RootElement.TryGetProperty("token", out var tokenElement))
                    {
                        Token = "";
                        return;
                    }

                    
                    var token = tokenElement.GetString();
                    if (string.IsNullOrWhiteSpace(token))
                    {
                        Token = "";
                        return;
                    }

                    Token = token;
                }
                catch (JsonException ex)
                {
                    Token = "";
                    LastError = ex.Message;
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Used for cameras below 1.3.3 or when no snapshot path is given. Returns an empty array when
    /// no client is set, on cancellation, or on any error; in the error case the message is also
    /// stored in LastError.
    /// </summary>
    private async Task<byte[]> GetImageByOnvifAsync(HttpClient? client, CancellationToken cancellationToken)
    {
        if (client == null) return Array.Empty<byte>();


        var requestUri = "http://" + Address.Host + "/snapshot";
        using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
        if (!string.IsNullOrEmpty(Token)) request.Headers.Add("token", Token);

        try
        {
            using var response = await client.SendAsync(request, cancellationToken);
            if (response.IsSuccessStatusCode) return await response.Content.ReadAsByteArrayAsync(cancellationToken);

            response.EnsureSuccessStatusCode();
        }
        catch (TaskCanceledException)
        {
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            LastError = e.Message;
        }

        return Array.Empty<byte>();
    }

    private async Task<byte[]> GetImageByTimeAsync(HttpClient? client,
        string snapshotPath, CancellationToken cancellationToken)
    {
        if (client == null) return Array.Empty<byte>();

        var requestUri = "http://" + Address.Host + snapshotPath;


        // Every lowercase "api" in the assembled URL becomes "API", so a path like /api/... is
        // sent with the same casing as the other endpoints here.
        requestUri = requestUri.Replace("api", "API");

        using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
        if (!string.IsNullOrEmpty(Token)) request.Headers.Add("token", Token);


        try
        {
            using var response = await client.SendAsync(request, cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                var image = await response.Content.ReadAsByteArrayAsync(cancellationToken);
                var snapshotStorage =
                    response.Headers.FirstOrDefault(x => x.Key == "Snapshot-Storage").Value?.FirstOrDefault();
                return image;
            }

            response.EnsureSuccessStatusCode();
        }
        catch (TaskCanceledException)
        {
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            LastError = e.Message;
        }

        return Array.Empty<byte>();
    }

    public Task<byte[]> GetImageAsync(string? snapshotPath, CancellationToken cancellationToken)
    {
        // Both conditions must hold. For example, version 1.4 with a path goes to
        // GetImageByTimeAsync, while version 1.4 with a blank path, or an unknown version, uses
        // /snapshot.
        if (HasGetImageApi && !string.IsNullOrWhiteSpace(snapshotPath))
            return GetImageByTimeAsync(_client, snapshotPath, cancellationToken);

        return GetImageByOnvifAsync(_client, cancellationToken);
    }

    /// <summary>
    /// Must be called before images are requested; until then _client is null and GetImageAsync
    /// returns empty arrays. The timer's first tick fires without delay.
    /// </summary>
    public void InitializeConnection(HttpClient client)
    {
        _client = client;
        _timer = new Timer(KeepAlive, null, TimeSpan.Zero, KeepAliveTime);
    }

    /// <summary>
    /// The HttpClient is not disposed here, because it belongs to whoever passed it in. Cancelling
    /// the token stops keep-alive requests that are in flight.
    /// </summary>
    public void Dispose()
    {
        _timer?.Dispose();
        _keepAliveToken.Cancel();
        _keepAliveToken.Dispose();
    }
}
