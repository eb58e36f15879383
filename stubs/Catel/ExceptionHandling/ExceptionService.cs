// Stands in for Catel's Catel.ExceptionHandling.ExceptionService: the handler of the closest registered
// base type of the exception handles it.
using System;
using System.Collections.Generic;

namespace Catel.ExceptionHandling;

public class ExceptionService : IExceptionService
{
    private readonly Dictionary<Type, Action<Exception>> _handlers = new();

    public void Register<TException>(Action<TException> handler) where TException : Exception
    {
        lock (_handlers)
        {
            _handlers[typeof(TException)] = exception => handler((TException)exception);
        }
    }

    public bool HandleException(Exception exception)
    {
        for (var type = exception.GetType(); type != null; type = type.BaseType)
        {
            Action<Exception> handler;
            lock (_handlers)
            {
                _handlers.TryGetValue(type, out handler);
            }

            if (handler != null)
            {
                handler(exception);
                return true;
            }
        }

        return false;
    }
}
