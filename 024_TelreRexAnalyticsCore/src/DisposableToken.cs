/*
 * Wraps callbacks in IDisposable tokens so that leaving a using block runs a teardown action. The
 * two-action constructors store the teardown and then run the setup action at once. The generic
 * form passes one stored argument to both actions.
 */
namespace TelreRex.Analytics.Core;

/// <summary>
/// Утилита для выполнения действия по dispose-у.
/// </summary>
public sealed class DisposableToken : IDisposable
{
    private readonly Action _onDispose;

    public DisposableToken(Action onDispose) => _onDispose = onDispose;

    public DisposableToken(Action onInit, Action onDispose)
    {
        _onDispose = onDispose;
        // If onInit throws, construction fails and no token is returned, so the teardown never
        // runs.
        onInit();
    }

    public void Dispose() => _onDispose();
}

/// <summary>
/// Вспомогательный тип.
/// </summary>
public sealed class DisposableToken<T> : IDisposable
{
    private readonly T _arg;
    private readonly Action<T> _onDispose;

    public DisposableToken(T arg, Action<T> onDispose)
    {
        _onDispose = onDispose;
        _arg = arg;
    }

    public DisposableToken(T arg, Action<T> onInit, Action<T> onDispose)
    {
        _onDispose = onDispose;
        _arg = arg;
        onInit(arg);
    }

    public void Dispose() => _onDispose(_arg);
}
