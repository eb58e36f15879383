/*
 * Receives analytics server connection failures with the address, and for rejected credentials
 * also the login.
 */
using System;

namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IAnalyticsServerConnectionReporter : IUnknowExceptionReporter
{
    void Unauthorized(Uri uri, string login);

    void ConnectionError(Uri uri);
}
