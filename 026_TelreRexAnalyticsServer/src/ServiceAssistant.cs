namespace TelreRex.AnalyticsServer;

/// <summary>
/// Reads an optional service from the host's service provider.
/// </summary>
internal static class ServiceAssistant
{
    /// <summary>
    /// False, with the default value, when the provider is null or has no such service.
    /// </summary>
    public static bool TryGetService<T>(IServiceProvider serviceProvider, out T service)
    {
        service = serviceProvider?.GetService(typeof(T)) is T found ? found : default;
        return service is not null;
    }
}
