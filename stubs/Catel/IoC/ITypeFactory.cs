// Stands in for Catel's Catel.IoC.ITypeFactory: creates classes by constructor injection.
using System;

namespace Catel.IoC;

public interface ITypeFactory
{
    object CreateInstance(Type typeToConstruct);

    object CreateInstanceWithParametersAndAutoCompletion(Type typeToConstruct, params object[] parameters);
}
