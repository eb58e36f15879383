// Stands in for Catel's Catel.IoC.ServiceLocatorExtensions: the typed forms of IServiceLocator's calls.
using System;

namespace Catel.IoC;

public static class ServiceLocatorExtensions
{
    public static bool IsTypeRegistered<TService>(this IServiceLocator serviceLocator, object tag = null)
        => serviceLocator.IsTypeRegistered(typeof(TService), tag);

    public static void RegisterType<TService>(this IServiceLocator serviceLocator,
        RegistrationType registrationType = RegistrationType.Singleton, bool registerIfAlreadyRegistered = true)
        => serviceLocator.RegisterType(typeof(TService), typeof(TService), null, registrationType, registerIfAlreadyRegistered);

    public static void RegisterType<TService, TServiceImplementation>(this IServiceLocator serviceLocator,
        RegistrationType registrationType = RegistrationType.Singleton, bool registerIfAlreadyRegistered = true)
        where TServiceImplementation : TService
        => serviceLocator.RegisterType(typeof(TService), typeof(TServiceImplementation), null, registrationType, registerIfAlreadyRegistered);

    public static void RegisterType<TService>(this IServiceLocator serviceLocator, Func<ITypeFactory, ServiceLocatorRegistration, TService> createServiceFunc,
        RegistrationType registrationType = RegistrationType.Singleton, bool registerIfAlreadyRegistered = true)
        => serviceLocator.RegisterType(typeof(TService), (typeFactory, registration) => createServiceFunc(typeFactory, registration), null,
            registrationType, registerIfAlreadyRegistered);

    public static void RegisterTypeWithTag<TService, TServiceImplementation>(this IServiceLocator serviceLocator, object tag,
        RegistrationType registrationType = RegistrationType.Singleton)
        where TServiceImplementation : TService
        => serviceLocator.RegisterType(typeof(TService), typeof(TServiceImplementation), tag, registrationType);

    public static void RegisterTypeIfNotYetRegistered<TService, TServiceImplementation>(this IServiceLocator serviceLocator,
        RegistrationType registrationType = RegistrationType.Singleton)
        where TServiceImplementation : TService
        => serviceLocator.RegisterType(typeof(TService), typeof(TServiceImplementation), null, registrationType, false);

    public static TService RegisterTypeAndInstantiate<TService>(this IServiceLocator serviceLocator)
        => serviceLocator.RegisterTypeAndInstantiate<TService, TService>();

    public static TService RegisterTypeAndInstantiate<TService, TServiceImplementation>(this IServiceLocator serviceLocator)
        where TServiceImplementation : TService
    {
        serviceLocator.RegisterType<TService, TServiceImplementation>();
        return serviceLocator.ResolveType<TService>();
    }

    public static void RegisterInstance<TService>(this IServiceLocator serviceLocator, TService instance, object tag = null)
        => serviceLocator.RegisterInstance(typeof(TService), instance, tag);

    public static TService ResolveType<TService>(this IServiceLocator serviceLocator, object tag = null)
        => (TService)serviceLocator.ResolveType(typeof(TService), tag);

    public static TService ResolveRequiredType<TService>(this IServiceLocator serviceLocator, object tag = null)
        => serviceLocator.ResolveType<TService>(tag) ?? throw new InvalidOperationException($"Type '{typeof(TService)}' is not registered");
}
