/*
 * Reports the connection lifecycle of servers. Connect and disconnect events go to the app events
 * log as localized text, while timeouts, unexpected exceptions and failed connections go to the
 * debug trace. Each message has a full form that includes the server name and a short form with
 * only host and port, chosen by whether the name is empty. A user disconnect is logged as a
 * notification, while any other disconnect is logged as an error.
 */
using TelreRex.Client.SDK;
using System;
using System.Diagnostics;
using TelreRex.Client.Models;

namespace TelreRex.Client.Localization
{
  public class ServerConnectorReporter : IServerConnectorReporter
  {
    private IAppEventsLog AppEventsLog { get;  }
    public ServerConnectorReporter(IAppEventsLog appEventsLog)
    {
      AppEventsLog = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));
    }
 
    public void ServerConnected(IServer server)
    {
      Trace.WriteLine($"{server} - Connected.");
      AppEventsLog.Notify(server.Marker, GetServerConnectedMessage(server));
    }

    public void ServerDisconnectedByUser(IServer server)
    {
      AppEventsLog.Notify(server.Marker, GetServerDisconnectedMessage(server));
    }

    public void ServerDisconnectedByOtherReason(IServer server)
    {
      AppEventsLog.Error(server.Marker, GetServerDisconnectedMessage(server));
    }

    private static string GetServerConnectedMessage(IServer server)
    {
      // For example, a server with an empty name uses the short template with host and port only,
      // and a named server adds its name as the first argument.
      return string.IsNullOrEmpty(server.Name)
          ? string.Format(Global.Language.ServerConnectedNotFullMessage, server.Marker.Host, server.Marker.Port)
          : string.Format(Global.Language.ServerConnectedFullMessage, server.Name, server.Marker.Host, server.Marker.Port);
    }

    private static string GetServerDisconnectedMessage(IServer server)
    {
      return string.IsNullOrEmpty(server.Name)
          ? string.Format(Global.Language.ServerDisconnectedNotFullMessage, server.Marker.Host, server.Marker.Port)
          : string.Format(Global.Language.ServerDisconnectedFullMessage, server.Name, server.Marker.Host, server.Marker.Port);
    }    
    
    private static string GetInvalidCredentialsMessage(IServer server)
    {
      return string.IsNullOrEmpty(server.Name)
          ? string.Format(Global.Language.ServerInvalidCredentialsNotFullMessage, server.Marker.Host, server.Marker.Port)
          : string.Format(Global.Language.ServerInvalidCredentialsFullMessage, server.Name, server.Marker.Host, server.Marker.Port);
    }

    public void ConnectionTimeout()
    {
      Trace.WriteLine("Connection timed out!");
    }
    
    public void UnexpectedConnectionError(Exception exception)
    {
      Trace.WriteLine(exception);
    }
    
    public void ServerFailedToConnect(IServer server, IConnectionReport report)
    {
      Trace.WriteLine($"{server} - Connection failed.");
      // Only invalid credentials reach the app events log; every other report type appears only in
      // the trace line above.
      if (report is InvalidCredentialReport)
      {
        AppEventsLog.Error(server.Marker, GetInvalidCredentialsMessage(server));
      }
    }
  }
}
