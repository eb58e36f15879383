namespace TelreRex.Common;

/// <summary>
/// Holds an instance and runs the dispose action on it once, when disposed; the initialize action
/// runs at construction. Typical use: subscribe in initialize, unsubscribe in dispose.
/// </summary>
public class DisposableToken<T> : IDisposable
{
    private readonly Action<DisposableToken<T>>? _dispose;
    private int _isDisposed;

    public DisposableToken(T instance, Action<DisposableToken<T>>? dispose)
        : this(instance, null, dispose)
    {
    }

    public DisposableToken(T instance, Action<DisposableToken<T>>? initialize, Action<DisposableToken<T>>? dispose)
    {
        Instance = instance;
        _dispose = dispose;
        initialize?.Invoke(this);
    }

    public T Instance { get; }

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _isDisposed, 1) == 0)
            _dispose?.Invoke(this);
    }
}
