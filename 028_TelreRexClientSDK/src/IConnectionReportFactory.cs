/*
 * Builds one connection report per connect outcome: success, bad credentials, no response,
 * unavailable, connection limit, secondary network adapter, auth error, enterprise error and
 * unknown error.
 */
using System;

namespace TelreRex.Client.SDK;

public interface IConnectionReportFactory
{
    IConnectionReport CreateSuccess();
    IConnectionReport CreateInvalidCredential();
    IConnectionReport CreateNotResponding();
    IConnectionReport CreateUnavailable();
    IConnectionReport CreateConnectionLimit();


    /// <summary>
    /// Takes the primary IP address to carry in the report.
    /// </summary>
    IConnectionReport ConnectedToSecondaryNetworkAdapter(string primaryIP);
    /// <summary>
    /// Wraps the exception that caused the failure.
    /// </summary>
    IConnectionReport CreateUnknownError(Exception exception);

		IConnectionReport CreateAuthError();

		IConnectionReport CreateEnterpriseError();
}
