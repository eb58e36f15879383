// Stands in for Catel's Catel.IoC.DependencyResolverExtensions.
namespace Catel.IoC;

public static class DependencyResolverExtensions
{
    public static T Resolve<T>(this IDependencyResolver dependencyResolver, object tag = null)
        => (T)dependencyResolver.Resolve(typeof(T), tag);

    /// <summary>
    /// The registered service, or default when none is registered.
    /// </summary>
    public static T TryResolve<T>(this IDependencyResolver dependencyResolver, object tag = null)
        => dependencyResolver.CanResolve(typeof(T), tag) ? dependencyResolver.Resolve<T>(tag) : default;
}
