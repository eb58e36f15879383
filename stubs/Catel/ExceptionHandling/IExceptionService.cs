// Stands in for Catel's Catel.ExceptionHandling.IExceptionService: handlers registered by exception type.
using System;

namespace Catel.ExceptionHandling;

public interface IExceptionService
{
    void Register<TException>(Action<TException> handler) where TException : Exception;

    bool HandleException(Exception exception);
}
