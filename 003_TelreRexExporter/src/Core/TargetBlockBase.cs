using System.Threading.Channels;
using Microsoft.Extensions.Logging;

namespace TelreRex.Exporter.Core;

/// <summary>
/// A stage that takes items from one or more sources (and may hand items on). Its input ends when
/// every source connected to it has finished.
/// </summary>
public abstract class TargetBlockBase<T>(ILogger logger) : SourceBlockBase<T>(logger) where T : IDisposable
{
    private readonly Channel<T> _input = Channel.CreateBounded<T>(64);
    private int _sources;

    internal async ValueTask SendAsync(T item, CancellationToken cancellationToken)
    {
        try
        {
            await _input.Writer.WriteAsync(item, cancellationToken);
        }
        catch
        {
            item.Dispose();
            throw;
        }
    }

    internal void AddSource() => Interlocked.Increment(ref _sources);

    internal void CompleteSource()
    {
        if (Interlocked.Decrement(ref _sources) == 0)
        {
            _input.Writer.TryComplete();
        }
    }

    protected IAsyncEnumerable<T> ReadInputAsync(CancellationToken cancellationToken)
        => _input.Reader.ReadAllAsync(cancellationToken);

    public override void Dispose()
    {
        _input.Writer.TryComplete();
        while (_input.Reader.TryRead(out var item))
        {
            item.Dispose();
        }

        base.Dispose();
    }
}
