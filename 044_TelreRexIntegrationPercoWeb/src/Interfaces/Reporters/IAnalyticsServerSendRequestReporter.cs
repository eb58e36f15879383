/*
 * Receives analytics server request failures, with or without the causing exception, plus
 * forbidden responses naming the address and login.
 */
using System;

namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IAnalyticsServerSendRequestReporter : IUnknowExceptionReporter
{
    void AnalyticsServerSendRequestError();

    void AnalyticsServerSendRequestError(Exception exception);

    void Forbidden(Uri uri, string login);
}
