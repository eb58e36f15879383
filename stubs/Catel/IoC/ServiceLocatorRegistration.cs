// Stands in for Catel's Catel.IoC.ServiceLocatorRegistration: one registration of a service type.
using System;

namespace Catel.IoC;

public class ServiceLocatorRegistration
{
    internal ServiceLocatorRegistration(Type declaringType, Type implementingType, object tag, RegistrationType registrationType,
        Func<ITypeFactory, ServiceLocatorRegistration, object> createServiceFunc)
    {
        DeclaringType = declaringType;
        ImplementingType = implementingType;
        Tag = tag;
        RegistrationType = registrationType;
        CreateServiceFunc = createServiceFunc;
    }

    public Type DeclaringType { get; }

    public Type ImplementingType { get; }

    public object Tag { get; }

    public RegistrationType RegistrationType { get; }

    internal Func<ITypeFactory, ServiceLocatorRegistration, object> CreateServiceFunc { get; }
}
