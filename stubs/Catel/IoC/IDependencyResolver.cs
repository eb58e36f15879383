// Stands in for Catel's Catel.IoC.IDependencyResolver.
using System;

namespace Catel.IoC;

public interface IDependencyResolver
{
    bool CanResolve(Type type, object tag = null);

    object Resolve(Type type, object tag = null);
}
