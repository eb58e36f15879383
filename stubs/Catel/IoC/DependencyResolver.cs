// Stands in for Catel's Catel.IoC.DependencyResolver: resolves through a service locator.
using System;

namespace Catel.IoC;

public class DependencyResolver : IDependencyResolver
{
    private readonly IServiceLocator _serviceLocator;

    public DependencyResolver(IServiceLocator serviceLocator) => _serviceLocator = serviceLocator;

    public bool CanResolve(Type type, object tag = null) => _serviceLocator.IsTypeRegistered(type, tag);

    public object Resolve(Type type, object tag = null) => _serviceLocator.ResolveType(type, tag);
}
