namespace TelreRex.Integrations.PercoWeb.Utils;

/// <summary>
/// Runs its action on the instance once, when disposed.
/// </summary>
public sealed class DisposableToken<T>(T instance, Action<T> dispose) : IDisposable
{
    private int _disposed;

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) == 0)
            dispose(instance);
    }
}
