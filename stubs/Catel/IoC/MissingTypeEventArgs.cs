// Stands in for Catel's Catel.IoC.MissingTypeEventArgs: a handler may supply the missing service.
using System;

namespace Catel.IoC;

public class MissingTypeEventArgs : EventArgs
{
    public MissingTypeEventArgs(Type interfaceType, object tag)
    {
        InterfaceType = interfaceType;
        Tag = tag;
    }

    public Type InterfaceType { get; }

    public object Tag { get; }

    public object ImplementingInstance { get; set; }
}
