using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Services;

/// <summary>
/// Copies the staff and visitors of the access-control server, with their photos, into the
/// analytics database and checks their cars' numbers: every minute, or at once when started. One
/// copy runs at a time; a running one can be cancelled. Its errors go to the log.
/// </summary>
public class SynchronizeDatabaseService(IAnalyticsServersManager analyticsServersManager, IPercoWebSdkService percoWebSdkService, IReportersFactory reportersFactory)
    : BackgroundService, ISynchronizeDatabaseService
{
    private static readonly TimeSpan Period = TimeSpan.FromMinutes(1);
    private readonly object _sync = new();
    private readonly SemaphoreSlim _started = new(0);
    private CancellationTokenSource? _running;
    private SynchronizationState _state = new NoneSynchronization();

    public SynchronizationState GetState()
    {
        lock (_sync)
            return _state;
    }

    public bool Start(IStartSynchronizationReporter startSynchronizationReporter)
    {
        lock (_sync)
        {
            if (_running is not null)
            {
                startSynchronizationReporter.SynchronizationAlreadyStarted();
                return false;
            }
            _running = new CancellationTokenSource();
            _state = new RunningSynchronization();
        }
        _started.Release();
        return true;
    }

    public bool Cancel(ICancelSynchronizationReporter cancelSynchronizationReporter)
    {
        lock (_sync)
        {
            if (_running is null)
            {
                cancelSynchronizationReporter.SynchronizationNotYetStarted();
                return false;
            }
            _running.Cancel();
            return true;
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            await _started.WaitAsync(Period, stoppingToken);
            CancellationTokenSource running;
            lock (_sync)
            {
                running = _running ??= new CancellationTokenSource();
                _state = new RunningSynchronization();
            }
            using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(running.Token, stoppingToken);
            var canceled = false;
            try
            {
                await SynchronizeAsync(cancellation.Token);
            }
            catch (OperationCanceledException) when (running.IsCancellationRequested)
            {
                canceled = true;
            }
            lock (_sync)
            {
                _state = canceled ? new CanceledSynchronization() : new CompleteSynchronization();
                _running = null;
            }
            running.Dispose();
        }
    }

    private async Task SynchronizeAsync(CancellationToken cancellationToken)
    {
        using var reporterContext = reportersFactory.Create<ISynchronizeReporter, SynchronizeDatabaseService>();
        var reporter = reporterContext.Reporter;
        var synchronizer = await analyticsServersManager.CreateSynchronizerAsync(reporter, cancellationToken);
        if (synchronizer is null)
            return;
        await percoWebSdkService.WaitForAuthenticationAsync(cancellationToken);
        try
        {
            await foreach (var person in percoWebSdkService.GetPersonsAsync(reporter, cancellationToken))
            {
                await synchronizer.SynchronizePersonAsync(person, reporter, cancellationToken);
                var cars = await percoWebSdkService.GetCarsAsync(person.Id, reporter, cancellationToken);
                if (cars is not null)
                    synchronizer.ValidateCars(cars, person.Name, reporter);
            }
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            reporter.UnknowException(exception);
        }
    }
}
