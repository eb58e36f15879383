// Stands in for Catel's Catel.DisposableToken: the token over any object, and the factory that infers T.
using System;

namespace Catel;

public class DisposableToken : DisposableToken<object>
{
    public DisposableToken(object instance, Action<IDisposableToken<object>> initialize, Action<IDisposableToken<object>> dispose, object tag = null)
        : base(instance, initialize, dispose, tag)
    {
    }

    public static IDisposableToken<T> Create<T>(T instance, Action<IDisposableToken<T>> initialize, Action<IDisposableToken<T>> dispose)
        => new DisposableToken<T>(instance, initialize, dispose);
}
