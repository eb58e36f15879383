// Stands in for Catel's Catel.IoC.TypeNotRegisteredException.
using System;

namespace Catel.IoC;

public class TypeNotRegisteredException : Exception
{
    public TypeNotRegisteredException(Type requestedType, string message)
        : base(message) => RequestedType = requestedType;

    public Type RequestedType { get; }
}
