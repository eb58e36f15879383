using Microsoft.Extensions.Logging;

namespace TelreRex.Exporter.Core;

/// <summary>
/// A stage that hands items on. Each item goes to the first connected target whose filter accepts
/// it and is owned by that target from then on; an item that no target takes is disposed.
/// </summary>
public abstract class SourceBlockBase<T>(ILogger logger) : PipelineBlock(logger) where T : IDisposable
{
    private readonly List<(TargetBlockBase<T> Target, Predicate<T>? Filter)> _outputs = [];

    protected bool IsOutputConnected => _outputs.Count > 0;

    internal void LinkTo(TargetBlockBase<T> target, Predicate<T>? filter)
    {
        _outputs.Add((target, filter));
        target.AddSource();
    }

    protected async Task PushToOutputAsync(T item, CancellationToken cancellationToken)
    {
        foreach (var (target, filter) in _outputs)
        {
            if (filter is null || filter(item))
            {
                await target.SendAsync(item, cancellationToken);
                return;
            }
        }

        item.Dispose();
    }

    /// <summary>
    /// Hands on several items in order; those not handed on when it fails are disposed.
    /// </summary>
    protected async Task PushToOutputAsync(IReadOnlyList<T> items, CancellationToken cancellationToken)
    {
        var index = 0;
        try
        {
            for (; index < items.Count; index++)
            {
                await PushToOutputAsync(items[index], cancellationToken);
            }
        }
        catch
        {
            foreach (var item in items.Skip(index + 1))
            {
                item.Dispose();
            }

            throw;
        }
    }

    /// <summary>
    /// Sends every connected target an item of its own, made by <paramref name="create"/>.
    /// </summary>
    protected async Task BroadcastAsync(Func<T> create, CancellationToken cancellationToken)
    {
        foreach (var (target, _) in _outputs)
        {
            await target.SendAsync(create(), cancellationToken);
        }
    }

    internal override void CompleteOutputs()
    {
        foreach (var (target, _) in _outputs)
        {
            target.CompleteSource();
        }
    }
}
