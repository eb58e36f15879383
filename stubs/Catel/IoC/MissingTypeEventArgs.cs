// Stands in for Catel's Catel.IoC.MissingTypeEventArgs: the service type that nothing is registered for.
using System;

namespace Catel.IoC;

public class MissingTypeEventArgs : EventArgs
{
    public MissingTypeEventArgs(Type interfaceType) => InterfaceType = interfaceType;

    public Type InterfaceType { get; }
}
