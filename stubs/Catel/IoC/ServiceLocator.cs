// Stands in for Catel's Catel.IoC.ServiceLocator: registrations by service type and tag; singletons are
// made once, on first resolve, and disposed with the locator; unregistered classes are made by
// constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.ExceptionHandling;
using Catel.MVVM;
using Catel.Services;

namespace Catel.IoC;

public class ServiceLocator : IServiceLocator, IDisposable
{
    private static readonly Lazy<ServiceLocator> DefaultInstance = new(CreateDefault);

    private readonly object _lock = new();
    private readonly Dictionary<(Type, object), ServiceLocatorRegistration> _registrations = new();
    private readonly Dictionary<(Type, object), object> _instances = new();
    private readonly List<object> _created = new();

    public ServiceLocator()
    {
        TypeFactory = new TypeFactory(this);
        RegisterInstance(typeof(IServiceLocator), this);
        RegisterInstance(typeof(ITypeFactory), TypeFactory);
        RegisterInstance(typeof(IDependencyResolver), new DependencyResolver(this));
    }

    /// <summary>
    /// The locator of the application, with the framework's own services registered.
    /// </summary>
    public static IServiceLocator Default => DefaultInstance.Value;

    internal TypeFactory TypeFactory { get; }

    public event EventHandler<MissingTypeEventArgs> MissingType;

    private static ServiceLocator CreateDefault()
    {
        var locator = new ServiceLocator();
        locator.RegisterType(typeof(IViewModelFactory), typeof(ViewModelFactory));
        locator.RegisterType(typeof(IViewLocator), typeof(ViewLocator));
        locator.RegisterType(typeof(ICommandManager), typeof(CommandManager));
        locator.RegisterType(typeof(IDispatcherService), typeof(DispatcherService));
        locator.RegisterType(typeof(IDispatcherProviderService), typeof(DispatcherProviderService));
        locator.RegisterType(typeof(ILanguageService), typeof(LanguageService));
        locator.RegisterType(typeof(IMessageService), typeof(MessageService));
        locator.RegisterType(typeof(IOpenFileService), typeof(OpenFileService));
        locator.RegisterType(typeof(ISaveFileService), typeof(SaveFileService));
        locator.RegisterType(typeof(ISelectDirectoryService), typeof(SelectDirectoryService));
        locator.RegisterType(typeof(IExceptionService), typeof(ExceptionService));
        return locator;
    }

    public bool IsTypeRegistered(Type serviceType, object tag = null)
    {
        lock (_lock)
        {
            return _registrations.ContainsKey((serviceType, tag));
        }
    }

    public void RegisterType(Type serviceType, Type serviceImplementationType, object tag = null,
        RegistrationType registrationType = RegistrationType.Singleton, bool registerIfAlreadyRegistered = true)
        => Register(new ServiceLocatorRegistration(serviceType, serviceImplementationType, tag, registrationType,
            (typeFactory, registration) => typeFactory.CreateInstance(registration.ImplementingType)), registerIfAlreadyRegistered);

    public void RegisterType(Type serviceType, Func<ITypeFactory, ServiceLocatorRegistration, object> createServiceFunc, object tag = null,
        RegistrationType registrationType = RegistrationType.Singleton, bool registerIfAlreadyRegistered = true)
        => Register(new ServiceLocatorRegistration(serviceType, serviceType, tag, registrationType, createServiceFunc), registerIfAlreadyRegistered);

    public void RegisterInstance(Type serviceType, object instance, object tag = null)
    {
        lock (_lock)
        {
            _registrations[(serviceType, tag)] = new ServiceLocatorRegistration(serviceType, instance.GetType(), tag,
                RegistrationType.Singleton, (_, _) => instance);
            _instances[(serviceType, tag)] = instance;
        }
    }

    private void Register(ServiceLocatorRegistration registration, bool registerIfAlreadyRegistered)
    {
        var key = (registration.DeclaringType, registration.Tag);
        lock (_lock)
        {
            if (_registrations.ContainsKey(key) && !registerIfAlreadyRegistered)
            {
                return;
            }

            _registrations[key] = registration;
            _instances.Remove(key);
        }
    }

    public object ResolveType(Type serviceType, object tag = null)
    {
        if (TryResolve(serviceType, tag, out var instance))
        {
            return instance;
        }

        if (tag == null && serviceType.IsClass && !serviceType.IsAbstract)
        {
            return TypeFactory.CreateInstance(serviceType);
        }

        MissingType?.Invoke(this, new MissingTypeEventArgs(serviceType));
        throw new TypeNotRegisteredException(serviceType, $"Type '{serviceType}' is not registered");
    }

    /// <summary>
    /// Resolves only what is registered; null otherwise.
    /// </summary>
    public object GetService(Type serviceType) => TryResolve(serviceType, null, out var instance) ? instance : null;

    private bool TryResolve(Type serviceType, object tag, out object instance)
    {
        var key = (serviceType, tag);
        ServiceLocatorRegistration registration;
        lock (_lock)
        {
            if (_instances.TryGetValue(key, out instance))
            {
                return true;
            }

            if (!_registrations.TryGetValue(key, out registration))
            {
                return false;
            }
        }

        instance = registration.CreateServiceFunc(TypeFactory, registration);
        lock (_lock)
        {
            if (registration.RegistrationType == RegistrationType.Singleton && _registrations.TryGetValue(key, out var current)
                && current == registration)
            {
                if (_instances.TryGetValue(key, out var existing))
                {
                    instance = existing;
                    return true;
                }

                _instances[key] = instance;
                _created.Add(instance);
            }
        }

        return true;
    }

    /// <summary>
    /// Disposes the singletons that the locator made, the last made first.
    /// </summary>
    public void Dispose()
    {
        object[] created;
        lock (_lock)
        {
            created = _created.Distinct().Reverse().ToArray();
            _created.Clear();
            _instances.Clear();
        }

        foreach (var disposable in created.OfType<IDisposable>())
        {
            disposable.Dispose();
        }
    }
}
