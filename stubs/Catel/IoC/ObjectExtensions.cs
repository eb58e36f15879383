// Stands in for Catel's Catel.IoC.ObjectExtensions: any object reaches the application's locator.
namespace Catel.IoC;

public static class ObjectExtensions
{
    public static IServiceLocator GetServiceLocator(this object obj) => ServiceLocator.Default;

    public static IDependencyResolver GetDependencyResolver(this object obj)
        => (IDependencyResolver)ServiceLocator.Default.ResolveType(typeof(IDependencyResolver));
}
