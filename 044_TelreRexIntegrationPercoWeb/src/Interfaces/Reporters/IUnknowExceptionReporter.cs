/*
 * Common base that many reporter interfaces inherit so they can receive unexpected exceptions.
 */
using System;

namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IUnknowExceptionReporter
{
    void UnknowException(Exception exception);
}
