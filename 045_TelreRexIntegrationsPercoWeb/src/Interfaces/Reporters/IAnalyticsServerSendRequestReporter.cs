/*
 * Receives request failures, with or without an exception, and forbidden access.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IAnalyticsServerSendRequestReporter : IUnknowExceptionReporter
{
    void AnalyticsServerRequestError();

    void AnalyticsServerRequestError(Exception exception);

    void Forbidden(Uri uri, string login);
}
