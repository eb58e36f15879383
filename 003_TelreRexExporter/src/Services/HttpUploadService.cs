using TelreRex.Exporter.Models;
using TelreRex.Exporter.Core;
using System.Text.Json;

namespace TelreRex.Exporter.Services;

/// <summary>
/// Upload service that sends each session to a remote HTTP object store.
/// </summary>
/// <remarks>
/// We open one long-lived HttpClient (connection pooling, TLS reuse). Each
/// <see cref="OpenUploadAsync"/> call creates a fresh <see cref="HttpUploadSession"/>.
/// </remarks>
public sealed class HttpUploadService(ObjectStoreConfig config, JsonSerializerOptions jsonSerializerOptions) : IUploadService, IDisposable
{

    /// <summary>Connection-establishment timeout.</summary>
    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(10);

    private readonly Uri _baseUrl = config.Url;
    /// <summary>
    /// Only connecting is time-limited; the request timeout is infinite so long streaming uploads
    /// are not cut off mid-transfer.
    /// </summary>
    private readonly HttpClient _http = new(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = Timeout.InfiniteTimeSpan };


    public Task<IUploadSession> OpenUploadAsync(UploadRequest request, string contentType = "application/octet-stream",
        CancellationToken ct = default)
    {
        var target = string.IsNullOrEmpty(request.RequestedPath)
            ? request.FallbackFileName
            : request.RequestedPath;
        // Only the file name is sent; any directory part of the requested path is dropped.
        var fileName = Path.GetFileName(target);
        IUploadSession sess = new HttpUploadSession(_http, _baseUrl, fileName, contentType,
            request.sessionParameters, jsonSerializerOptions);
        return Task.FromResult(sess);
    }

    public void Dispose() => _http.Dispose();
}
