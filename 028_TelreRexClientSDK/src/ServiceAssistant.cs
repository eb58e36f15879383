namespace TelreRex.Client.SDK;

public static class ServiceAssistant
{
    /// <summary>
    /// The service of type T that the provider holds; false when it holds none.
    /// </summary>
    public static bool TryGetService<T>(this IServiceProvider serviceProvider, out T service) where T : class
    {
        service = serviceProvider.GetService(typeof(T)) as T;
        return service is not null;
    }
}
