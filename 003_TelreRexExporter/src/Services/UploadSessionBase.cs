/*
 * Enforces the upload session lifecycle shared by the backends, and subclasses supply the transfer
 * steps. Writes and completion are rejected once the session has completed or aborted. Disposing a
 * session that was neither completed nor aborted aborts it.
 */
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public abstract class UploadSessionBase : IUploadSession, IAsyncDisposable
{
    protected bool IsCompleted { get; private set; }
    protected bool IsAborted { get; private set; }

    protected UploadSessionBase(string location)
    {
        Location = location;
    }
    
    protected abstract Task WriteInternalAsync(ReadOnlyMemory<byte> data, CancellationToken ct);
    protected abstract Task<IUploadSessionResult> CompleteInternalAsync(CancellationToken ct);
    protected abstract Task AbortInternalAsync(CancellationToken ct);
    
    public string Location { get; }
    public bool IsFinished => IsCompleted || IsAborted;

    public async Task WriteAsync(ReadOnlyMemory<byte> data, CancellationToken ct = default)
    {
        ThrowIfFinished();
        await WriteInternalAsync(data, ct);
    }

    public async Task<IUploadSessionResult> CompleteAsync(CancellationToken ct = default)
    {
        ThrowIfFinished();
        var result = await CompleteInternalAsync(ct);
        // The flag is set only after the backend succeeds, so a failed completion leaves the
        // session open and it can still be aborted.
        IsCompleted = true;
        return result;
    }

    public async Task AbortAsync(CancellationToken ct = default)
    {
        if (IsCompleted || IsAborted) return;
        
        // The flag is set before the backend call, so a failing abort still marks the session
        // finished and a repeated abort returns at once.
        IsAborted = true;
        await AbortInternalAsync(ct);
    }
    
    public async ValueTask DisposeAsync()
    {
        if (!IsCompleted && !IsAborted)
        {
            await AbortAsync();
        }
    }

    protected void ThrowIfFinished()
    {
        if (IsCompleted)
        {
            throw new InvalidOperationException("Upload already completed.");
        }
        if (IsAborted)
        {
            throw new InvalidOperationException("Upload was aborted.");
        }
    }
}
