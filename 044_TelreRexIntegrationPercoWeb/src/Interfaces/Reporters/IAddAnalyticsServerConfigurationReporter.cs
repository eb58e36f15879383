/*
 * Reporter for adding an analytics server configuration. Beyond save, connection and request
 * failures, it receives an invalid database host, database hosts that differ, and a server id that
 * already exists.
 */
using System;

namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IAddAnalyticsServerConfigurationReporter : ISaveConfigurationReporter, IUnknowExceptionReporter, IGetAnalyticsServersInfoReporter, IAnalyticsServerConnectionReporter, IAnalyticsServerSendRequestReporter
{
    void DatabaseHostInvalid(Uri uri, string invalidHost);

    void DatabaseHostsIsNotTheSame();

    void AnalyticsServerAlreadyExist(string serverId);
}
