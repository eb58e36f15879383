/*
 * Wraps an HttpClient that is bound to the configured base address and sends the login and
 * password as network credentials. It exposes async calls for device info, cameras, archive and
 * live stream URLs, archive ranges and archive file download. Every JSON call uses one serializer
 * options instance from DefaultSerializeOptions.Create. Requests with parameters build their query
 * pairs with QueryBuilder. Archive ranges come back as Unix-second pairs and are converted to
 * DateRange values. Dispose releases the HttpClient.
 */
using TelreRex.UnifiedVideoApiClient.Types;
using TelreRex.UnifiedVideoApiClient.Assistants;
using TelreRex.UnifiedVideoApiClient.JsonConverters;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.IO.Abstractions;


namespace TelreRex.UnifiedVideoApiClient;


public class VideoOptions
{
    public required string BaseUri { get; init; }
    public required string Login { get; init; }
    public required string Password { get; init; }
}

public class HttpVideoClient(VideoOptions options): IHttpVideoClient, IDisposable
{
    /// <summary>
    /// Field initializers run in textual order, so a null options throws ArgumentNullException here
    /// before the _httpClient initializer dereferences options.Login.
    /// </summary>
    private readonly VideoOptions _options = options ?? throw new ArgumentNullException(nameof(options));
    /// <summary>
    /// The handler answers server authentication challenges with these credentials, and the
    /// HttpClient disposes it along with itself.
    /// </summary>
    private readonly HttpClient _httpClient = new(new HttpClientHandler
    {
        Credentials = new System.Net.NetworkCredential(options.Login, options.Password),
    })
    {
        // BaseUri must be absolute, or new Uri throws. Relative paths such as "getcameras" resolve
        // against it, so without a trailing slash its last segment is replaced.
        BaseAddress = new Uri(options.BaseUri)
    }; 

    /// <summary>
    /// Each access creates a new FileSystem. Because it is virtual, a subclass can supply another
    /// IFileSystem for the path building and download below.
    /// </summary>
    protected virtual IFileSystem FileSystem => new FileSystem();
    
    private JsonSerializerOptions _serializerOptions = DefaultSerializeOptions.Create();

    public Task<DeviceInfo> GetDeviceInfoAsync(CancellationToken cancellationToken = default) => 
        _httpClient.GetFromJsonAsync<DeviceInfo>(_serializerOptions, "getdeviceinfo", cancellationToken: cancellationToken);

    public Task<Cameras> GetCamerasAsync(CancellationToken cancellationToken = default) =>  
        _httpClient.GetFromJsonAsync<Cameras>(_serializerOptions, "getcameras", cancellationToken: cancellationToken);

    public Task<RtspUrl> GetArchiveUrlAsync(int cameraId, DateTime startTime, DateTime? endTime = default, CancellationToken cancellationToken = default)
    {
        // The camera and start time are always sent, and the end bound is appended only when
        // endTime has a value.
        var query = QueryBuilder.Create().AddCamera(cameraId).AddStartRange(startTime);
        if (endTime.HasValue)
        {
            query = query.AddEndRange(endTime.Value);
        }
        return _httpClient.GetFromJsonAsync<RtspUrl>(_serializerOptions, "getarchiveurl", query.ToArray(), cancellationToken);
    }

    public Task<RtspUrl> GetLiveUrlAsync(int cameraId, CancellationToken cancellationToken = default) => 
        _httpClient.GetFromJsonAsync<RtspUrl>(_serializerOptions, "getliveurl", "cameraid", cameraId.ToString(), cancellationToken);

    public async Task DownloadArchiveAsync(int cameraId, DateTime startTime, DateTime endTime, string outDirectory, CancellationToken cancellationToken = default)
    {
        var path = "downloadarchivefile";
        KeyValuePair<string, string>[] query = [ ..QueryBuilder.Create().AddCamera(cameraId).AddDateRange(startTime, endTime) ];
        
        // The output file path is derived from the camera id and time range inside outDirectory.
        var filePath = FileHelper.Combine(FileSystem, cameraId, startTime, endTime, outDirectory);

        await _httpClient.DownloadFileCoreAsync(path, FileSystem, query, filePath, cancellationToken);
    }

    public async Task<DateRange[]> GetArchiveRangesAsync(int cameraId, CancellationToken cancellationToken = default)
    {
        var ranges = await _httpClient.GetFromJsonAsync<ArchiveRanges>(_serializerOptions, "getarchiveranges", "cameraid", cameraId.ToString(), cancellationToken);
        // Each From/To pair is converted from Unix seconds. The DateRange constructor checks each
        // pair as it is created.
        return ranges.FromJsonModel();
    }
    
    public void Dispose() => 
        _httpClient.Dispose();
}
