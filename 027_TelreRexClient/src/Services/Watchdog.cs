using System.Windows.Threading;
using Catel.Services;
using Microsoft.Extensions.Logging;
using TelreRex.Logging;

namespace TelreRex.Client.Services;

/// <summary>
/// Watches that the UI thread answers: every few seconds it posts an empty operation to the
/// application's dispatcher and logs an error when it has not run within the timeout, and again
/// when the thread answers after such a stall.
/// </summary>
public sealed class Watchdog : IDisposable
{
    private static readonly TimeSpan Period = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private readonly Dispatcher _dispatcher;
    private readonly ILogger _logger;
    private readonly CancellationTokenSource _lifetime = new();

    public Watchdog(IDispatcherProviderService dispatcherProvider, ILoggerFactory loggerFactory)
    {
        _dispatcher = (Dispatcher)dispatcherProvider.GetApplicationDispatcher();
        _logger = loggerFactory.CreateLogger("Watchdog");
    }

    public void Start()
    {
        _ = Task.Run(() => WatchAsync(_lifetime.Token));
    }

    private async Task WatchAsync(CancellationToken cancellationToken)
    {
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                await Task.Delay(Period, cancellationToken).ConfigureAwait(false);

                var started = DateTime.UtcNow;
                var operation = _dispatcher.InvokeAsync(() => { }, DispatcherPriority.Background);
                if (await Task.WhenAny(operation.Task, Task.Delay(Timeout, cancellationToken)).ConfigureAwait(false) == operation.Task)
                {
                    continue;
                }

                _logger.Error($"the UI thread has not answered for {Timeout.TotalSeconds} s");
                await operation.Task.WaitAsync(cancellationToken).ConfigureAwait(false);
                _logger.Error($"the UI thread answers again after {(DateTime.UtcNow - started).TotalSeconds:0} s");
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    public void Dispose()
    {
        _lifetime.Cancel();
        _lifetime.Dispose();
    }
}
