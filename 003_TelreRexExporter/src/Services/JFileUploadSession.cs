/*
 * Writes upload bytes into a local file that is created or overwritten, opened without sharing and
 * with async I/O. Completing flushes and closes the stream and returns the file's path. Aborting
 * closes the stream and deletes the partly written file.
 */
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public sealed class FileUploadSession : UploadSessionBase
{
    private readonly string _path;
    private readonly FileStream _stream;

    internal FileUploadSession(string path) : base(path)
    {
        _path = path;
        _stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true);
    }

    protected override Task WriteInternalAsync(ReadOnlyMemory<byte> data, CancellationToken ct) =>
        _stream.WriteAsync(data, ct).AsTask();

    protected override async Task<IUploadSessionResult?> CompleteInternalAsync(CancellationToken ct)
    {
        await _stream.FlushAsync(ct);
        await _stream.DisposeAsync();
        return new FileUploadSessionResult(_stream.Name);
    }


    protected override async Task AbortInternalAsync(CancellationToken ct)
    {
        await _stream.DisposeAsync();
        if (File.Exists(_path)) File.Delete(_path);
    }
}

public record FileUploadSessionResult(string Path) : IUploadSessionResult;
