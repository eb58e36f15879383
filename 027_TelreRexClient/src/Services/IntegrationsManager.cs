using Catel.IoC;
using Microsoft.Extensions.Logging;
using TelreRex.Client.SDK.Integration;
using TelreRex.Logging;

namespace TelreRex.Client.Services;

/// <summary>
/// The integrations with external systems: every IExternalSystemIntegration of the loaded
/// assemblies, created by the container and started once; one that fails to start is logged and
/// left out.
/// </summary>
public sealed class IntegrationsManager : IIntegrationsManager
{
    private readonly TaskCompletionSource _initialized = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly List<IExternalSystemIntegration> _integrations = new();
    private readonly ILogger _logger;

    public IntegrationsManager(ITypeFactory typeFactory, ILoggerFactory loggerFactory)
    {
        TypeFactory = typeFactory ?? throw new ArgumentNullException(nameof(typeFactory));
        _logger = loggerFactory.CreateLogger("Integrations");
    }

    private ITypeFactory TypeFactory { get; }

    public async Task InitAsync(CancellationToken cancellationToken)
    {
        try
        {
            foreach (var type in AssemblyHelper.GetAllImplementingInterface<IExternalSystemIntegration>())
            {
                try
                {
                    var integration = (IExternalSystemIntegration)TypeFactory.CreateInstance(type);
                    await integration.InitAsync(cancellationToken).ConfigureAwait(true);
                    _integrations.Add(integration);
                }
                catch (Exception e) when (e is not OperationCanceledException)
                {
                    _logger.Error(e, $"integration {type} failed to start");
                }
            }
        }
        finally
        {
            _initialized.TrySetResult();
        }
    }

    public async Task<T?> TryFindIntegrationAsync<T>() where T : IExternalSystemIntegration
    {
        await _initialized.Task.ConfigureAwait(true);

        return _integrations.OfType<T>().FirstOrDefault();
    }

    public void Dispose()
    {
        foreach (var integration in _integrations)
        {
            integration.Dispose();
        }

        _integrations.Clear();
    }
}
