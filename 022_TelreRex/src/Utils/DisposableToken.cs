namespace TelreRex.Utils;

/// <summary>
/// Runs an action on an argument when created (optionally) and again, once, when disposed.
/// </summary>
internal sealed class DisposableToken<T> : IDisposable
{
    private readonly T _arg;
    private Action<T> _onDispose;

    public DisposableToken(T arg, Action<T> onDispose)
    {
        _arg = arg;
        _onDispose = onDispose;
    }

    public DisposableToken(T arg, Action<T> onInit, Action<T> onDispose)
        : this(arg, onDispose)
    {
        onInit(arg);
    }

    public void Dispose() => Interlocked.Exchange(ref _onDispose, null)?.Invoke(_arg);
}
