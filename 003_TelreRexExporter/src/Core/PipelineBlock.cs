using Microsoft.Extensions.Logging;

namespace TelreRex.Exporter.Core;

/// <summary>
/// One stage of an export pipeline. The pipeline runs ProcessAsync once; when it returns, the
/// stages fed by this one learn that no more input comes from it.
/// </summary>
public abstract class PipelineBlock(ILogger logger) : IDisposable
{
    protected ILogger Logger { get; } = logger;

    public virtual string Name => GetType().Name;

    internal Task RunAsync(CancellationToken cancellationToken) => ProcessAsync(cancellationToken);

    protected abstract Task ProcessAsync(CancellationToken cancellationToken);

    internal virtual void CompleteOutputs()
    {
    }

    public virtual void Dispose()
    {
    }
}
