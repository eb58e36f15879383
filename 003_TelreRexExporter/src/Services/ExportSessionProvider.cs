using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

/// <summary>
/// An <see cref="IUploadSessionProvider"/> that splits an upload into
/// multiple parts, each written through its own upload session.
///
/// <para>
/// Each call to <see cref="OpenNextAsync"/> opens a fresh upload session and makes it
/// <see cref="Current"/>. Parts after the first get a numbered suffix
/// (`video.mp4`, `video_part02.mp4`, ...).
/// </para>
/// </summary>
/// <remarks>
/// Threading: <see cref="Current"/> and <see cref="Locations"/> may be read concurrently, but
/// <see cref="OpenNextAsync"/> must be called from a single producer.
/// </remarks>
public sealed class ExportSessionProvider(IUploadService uploadService, UploadRequest request) : IUploadSessionProvider
{
    private IUploadSession? _current;
    private int _partNumber;
    /// <summary>
    /// Replaced with a new array on each change rather than mutated, so readers holding the old
    /// array see a consistent snapshot.
    /// </summary>
    private volatile string[] _locations = [];
    private readonly Lock _sync = new();

    public IUploadSession Current =>
        _current ?? throw new InvalidOperationException("Upload session has not been opened yet.");

    public IReadOnlyList<string> Locations => _locations;

    public async Task<IUploadSession> OpenNextAsync(CancellationToken ct = default)
    {
        // Part numbers start at 1; only the first part keeps the requested name unchanged.
        _partNumber++;
        UploadRequest partRequest = _partNumber == 1 ? request : WithPartSuffix(request, _partNumber);

        var session = await uploadService.OpenUploadAsync(partRequest, "application/octet-stream", ct);
        using (_sync.EnterScope())
        {
            _current = session;
            // Appends by copying into a new array, keeping the published array immutable.
            _locations = [.. _locations, session.Location];
        }

        return session;
    }

    /// <summary>Aborts the current session and drops its location from <see cref="Locations"/>.</summary>
    public async Task AbortCurrentAsync()
    {
        IUploadSession? cur;
        using (_sync.EnterScope())
        {
            cur = _current;
            // A finished session keeps its location, and aborting twice is a no-op.
            if (cur is null || cur.IsFinished) return;

            // Don't double-record a broken location that won't ever be playable.
            if (_locations.Length > 0) _locations = _locations[..^1];
        }

        // Awaited outside the lock, since a lock scope cannot span an await.
        await cur.AbortAsync();
    }


    private static UploadRequest WithPartSuffix(UploadRequest request, int partNumber) =>
        request with
        {
            RequestedPath = string.IsNullOrEmpty(request.RequestedPath)
                ? request.RequestedPath
                : AppendPartSuffix(request.RequestedPath, partNumber),
            FallbackFileName = AppendPartSuffix(request.FallbackFileName, partNumber)
        };

    private static string AppendPartSuffix(string path, int partNumber)
    {
        var ext = Path.GetExtension(path);
        // An "extension" containing a path or URL separator, query or fragment character is not a
        // real extension, so the suffix goes at the end instead.
        if (ext.AsSpan().IndexOfAny(['/', '\\', '?', '#']) >= 0) ext = string.Empty;
        // For "video.mp4" and part 2 this gives "video_part02.mp4"; parts from 100 on use three
        // digits.
        return $"{path[..^ext.Length]}_part{partNumber:00}{ext}";
    }
}
