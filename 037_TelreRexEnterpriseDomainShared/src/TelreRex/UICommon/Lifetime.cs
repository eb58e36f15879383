namespace TelreRex.UICommon;

/// <summary>
/// A cancellation scope: its Token is cancelled when the Lifetime is disposed, or when the token it
/// was made from is cancelled. The Token stays readable after Dispose.
/// </summary>
public sealed class Lifetime : IDisposable
{
    private readonly CancellationTokenSource _source;

    public Lifetime()
        : this(new CancellationTokenSource())
    {
    }

    public Lifetime(CancellationToken parent)
        : this(CancellationTokenSource.CreateLinkedTokenSource(parent))
    {
    }

    private Lifetime(CancellationTokenSource source)
    {
        _source = source;
        Token = source.Token;
    }

    public CancellationToken Token { get; }

    public void Dispose()
    {
        try
        {
            _source.Cancel();
        }
        catch (ObjectDisposedException)
        {
            return;
        }
        _source.Dispose();
    }
}
