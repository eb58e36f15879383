namespace TelreRex.Client.VirtualTree.ViewCollections;

public static class ServiceHelper
{
    /// <summary>
    /// The provider's service of type T, or null when it has none or gives an object of another type.
    /// </summary>
    public static T? GetService<T>(IServiceProvider provider) where T : class
        => provider.GetService(typeof(T)) as T;
}
