/*
 * Builds connection reports, one class per outcome, each exposing IsSuccess and IsErrorPermanent.
 * Only SuccessReport has IsSuccess true. InvalidCredentialReport and
 * ConnectedToSecondaryNetworkAdapterReport mark their error as permanent, and the other failure
 * reports leave both flags false. The factory is a singleton reached through Instance, and each
 * method returns a new report.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

internal class FailureReport : IConnectionReport
{
	public bool IsSuccess { get; }

	/// <summary>
	/// Virtual so that failure kinds that cannot be fixed by retrying can report true.
	/// </summary>
	public virtual bool IsErrorPermanent { get; }
}

internal class SuccessReport : IConnectionReport
{
	public bool IsErrorPermanent { get; }

	public bool IsSuccess { get; } = true;
}

internal class InvalidCredentialReport : FailureReport
{
	public override bool IsErrorPermanent { get; } = true;
}

internal class NotRespondingReport : FailureReport
{
}

internal class UnavailableReport : FailureReport
{
}

internal class ConnectionLimitReport : FailureReport
{
}

internal class ConnectedToSecondaryNetworkAdapterReport : FailureReport
{
	public override bool IsErrorPermanent { get; } = true;
}

internal class UnknownErrorReport : FailureReport
{
}

internal class AuthErrorReport : FailureReport
{
}

internal class EnterpriseErrorReport : FailureReport
{
}

internal class ConnectionReportFactory : IConnectionReportFactory
{
	/// <summary>
	/// Private so that Instance is the only factory.
	/// </summary>
	private ConnectionReportFactory()
	{
	}

	public IConnectionReport CreateSuccess()
		=> new SuccessReport();

	public IConnectionReport CreateInvalidCredential()
		=> new InvalidCredentialReport();

	public IConnectionReport CreateNotResponding()
		=> new NotRespondingReport();

	public IConnectionReport CreateUnavailable()
		=> new UnavailableReport();

	public IConnectionReport CreateConnectionLimit()
		=> new ConnectionLimitReport();

	/// <summary>
	/// The primary address is not stored in the report.
	/// </summary>
	public IConnectionReport ConnectedToSecondaryNetworkAdapter(string primaryIP)
		=> new ConnectedToSecondaryNetworkAdapterReport();

	/// <summary>
	/// The exception is not kept; the report only records that the error is unknown.
	/// </summary>
	public IConnectionReport CreateUnknownError(Exception exception)
		=> new UnknownErrorReport();

	public IConnectionReport CreateAuthError()
		=> new AuthErrorReport();

	public IConnectionReport CreateEnterpriseError()
		=> new EnterpriseErrorReport();

	public static IConnectionReportFactory Instance { get; } = new ConnectionReportFactory();
}
