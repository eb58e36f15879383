// Stands in for Catel's Catel.DisposableToken<T>: runs the initialize action when made and the dispose
// action once, on Dispose.
using System;
using System.Threading;

namespace Catel;

public class DisposableToken<T> : IDisposableToken<T>
{
    private Action<IDisposableToken<T>> _disposeAction;

    public DisposableToken(T instance, Action<IDisposableToken<T>> initialize, Action<IDisposableToken<T>> dispose, object tag = null)
    {
        Instance = instance;
        Tag = tag;
        _disposeAction = dispose;
        initialize?.Invoke(this);
    }

    public T Instance { get; }

    public object Tag { get; }

    public void Dispose() => Interlocked.Exchange(ref _disposeAction, null)?.Invoke(this);
}
