namespace TelreRex.Exporter.Core;

/// <summary>
/// One object being written: bytes go in order, then the session is either completed or aborted.
/// </summary>
public interface IUploadSession
{
    string Location { get; }
    bool IsFinished { get; }
    Task WriteAsync(ReadOnlyMemory<byte> data, CancellationToken ct = default);
    Task<IUploadSessionResult> CompleteAsync(CancellationToken ct = default);
    Task AbortAsync(CancellationToken ct = default);
}
