// Stands in for Catel's Catel.IoC.IServiceLocator: the container of the registered services.
using System;

namespace Catel.IoC;

public interface IServiceLocator : IServiceProvider
{
    event EventHandler<MissingTypeEventArgs> MissingType;

    bool IsTypeRegistered(Type serviceType, object tag = null);

    void RegisterType(Type serviceType, Type serviceImplementationType, object tag = null,
        RegistrationType registrationType = RegistrationType.Singleton, bool registerIfAlreadyRegistered = true);

    void RegisterType(Type serviceType, Func<ITypeFactory, ServiceLocatorRegistration, object> createServiceFunc, object tag = null,
        RegistrationType registrationType = RegistrationType.Singleton, bool registerIfAlreadyRegistered = true);

    void RegisterInstance(Type serviceType, object instance, object tag = null);

    object ResolveType(Type serviceType, object tag = null);
}
