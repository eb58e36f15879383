// Stands in for Catel's Catel.IoC.TypeFactory: constructor injection from a service locator; as in
// Catel (CanResolveNonAbstractTypesWithoutRegistration), a parameter of an unregistered class that is
// not abstract gets an instance made the same way, where no constructor is served by the registered
// services alone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Catel.IoC;

public class TypeFactory : ITypeFactory
{
    private readonly ServiceLocator _serviceLocator;

    /// <summary>
    /// The unregistered classes being made on this thread: none is made again for its own parameters.
    /// </summary>
    [ThreadStatic]
    private static HashSet<Type> _typesInConstruction;

    internal TypeFactory(ServiceLocator serviceLocator) => _serviceLocator = serviceLocator;

    public object CreateInstance(Type typeToConstruct) => CreateInstanceWithParametersAndAutoCompletion(typeToConstruct);

    /// <summary>
    /// Takes the public constructor with the most parameters whose first parameters accept the
    /// given values and whose other parameters the locator can resolve; failing that, the one whose
    /// other parameters are also classes that are not abstract and can be made.
    /// </summary>
    public object CreateInstanceWithParametersAndAutoCompletion(Type typeToConstruct, params object[] parameters)
    {
        parameters ??= Array.Empty<object>();
        var constructors = typeToConstruct.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToArray();
        foreach (var makeUnregistered in new[] { false, true })
        {
            foreach (var constructor in constructors)
            {
                var arguments = TryGetArguments(constructor.GetParameters(), parameters, makeUnregistered);
                if (arguments != null)
                {
                    return constructor.Invoke(arguments);
                }
            }
        }

        throw new InvalidOperationException($"No constructor of '{typeToConstruct}' can be called with the given parameters and the registered services");
    }

    private object[] TryGetArguments(ParameterInfo[] constructorParameters, object[] parameters, bool makeUnregistered)
    {
        if (constructorParameters.Length < parameters.Length)
        {
            return null;
        }

        var arguments = new object[constructorParameters.Length];
        for (var i = 0; i < constructorParameters.Length; i++)
        {
            var parameter = constructorParameters[i];
            if (i < parameters.Length)
            {
                if (parameters[i] == null ? parameter.ParameterType.IsValueType && Nullable.GetUnderlyingType(parameter.ParameterType) == null
                        : !parameter.ParameterType.IsInstanceOfType(parameters[i]))
                {
                    return null;
                }

                arguments[i] = parameters[i];
            }
            else if (_serviceLocator.IsTypeRegistered(parameter.ParameterType))
            {
                arguments[i] = _serviceLocator.ResolveType(parameter.ParameterType);
            }
            else if (parameter.HasDefaultValue)
            {
                arguments[i] = parameter.DefaultValue;
            }
            else if (!makeUnregistered || !TryCreateUnregistered(parameter.ParameterType, out arguments[i]))
            {
                return null;
            }
        }

        return arguments;
    }

    private bool TryCreateUnregistered(Type type, out object instance)
    {
        instance = null;
        _typesInConstruction ??= new HashSet<Type>();
        if (!type.IsClass || type.IsAbstract || type == typeof(string) || !_typesInConstruction.Add(type))
        {
            return false;
        }

        try
        {
            instance = CreateInstance(type);
            return true;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
        finally
        {
            _typesInConstruction.Remove(type);
        }
    }
}
