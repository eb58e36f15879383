namespace TelreRex.Exporter.Core;

/// <summary>
/// Connected stages of one export, run together. The first stage to fail stops the others; its
/// error is the root cause and the failures it brings about follow it.
/// </summary>
public sealed class Pipeline : IDisposable
{
    private readonly List<PipelineBlock> _blocks = [];

    public double Progress => _blocks.OfType<IPipelineSink>().Select(s => s.Progress).DefaultIfEmpty(0).Min();

    public IUploadSessionResult? SessionResult
    {
        get
        {
            var results = _blocks.OfType<IPipelineSink>().Select(s => s.SessionResult).OfType<IUploadSessionResult>().ToList();
            return results.Count > 1 ? new CompositeUploadSessionResult(results) : results.FirstOrDefault();
        }
    }

    public Pipeline Connect<T>(SourceBlockBase<T> source, TargetBlockBase<T> target, Predicate<T>? filter = null)
        where T : IDisposable
    {
        Add(source);
        Add(target);
        source.LinkTo(target, filter);
        return this;
    }

    public async Task RunAsync(CancellationToken cancellationToken)
    {
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var errors = new List<PipelineError>();

        await Task.WhenAll(_blocks.Select(block => Task.Run(async () =>
        {
            try
            {
                await block.RunAsync(cts.Token);
            }
            catch (Exception ex) when (ex is not OperationCanceledException || !cts.IsCancellationRequested)
            {
                lock (errors)
                {
                    errors.Add(PipelineError.FromException(block.Name, ex, errors.Count == 0));
                }

                await cts.CancelAsync();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                block.CompleteOutputs();
            }
        })));

        cancellationToken.ThrowIfCancellationRequested();
        if (errors.Count > 0)
        {
            throw new PipelineException(errors);
        }
    }

    public void Dispose()
    {
        foreach (var block in _blocks)
        {
            block.Dispose();
        }
    }

    private void Add(PipelineBlock block)
    {
        if (!_blocks.Contains(block))
        {
            _blocks.Add(block);
        }
    }
}
