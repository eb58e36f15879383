/*
 * Authenticates with a login and password. ConnectAsync stores them as the ServerUser before the
 * shared connect, and LoginAction exchanges them for a JWT through a POST or a GET call, whichever
 * the server info says is supported, and keeps it as the Bearer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using Microsoft.Extensions.Logging;

namespace TelreRex.AnalyticsServer;

public class ClassicAuthAnalyticsServer : AnalyticsServer
{
    public ClassicAuthAnalyticsServer(Marker marker, IServerReporter reporter, ILoggerFactory loggerFactory)
        : base(marker, reporter, loggerFactory)
    {
    }

    public override Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken)
    {
        // Set before base.ConnectAsync because LoginAction and realtime subscriptions read
        // ServerUser.
        ServerUser = new ServerUser(info.Login, info.Password);
        return base.ConnectAsync(info, cancellationToken);
    }

    protected override async Task<bool> LoginAction(RequestParameters parameters, ServerInfo serverInfo, ConnectionErrors errors,
        CancellationToken cancellationToken)
    {
        try
        {
            // POST is checked before GET; a server that supports neither fails the login.
            if (AnalyticsServerFeatures.IsJwtPostSupported(serverInfo))
            {
                // A held Bearer skips the request; Disconnect clears it, so each reconnect logs in
                // again.
                if (Bearer != null)
                    return true;
                string token = await HttpService.JwtAuthPostAsync(parameters.With(p => p.User = ServerUser), cancellationToken);
                Bearer = new Bearer(token);
            }
            else if (AnalyticsServerFeatures.IsJwtGetSupported(serverInfo))
            {
                if (Bearer != null)
                    return true;
                string token = await HttpService.JwtAuthGetAsync(parameters.With(p => p.User = ServerUser), cancellationToken);
                Bearer = new Bearer(token);
            }
            else
            {
                // Caught just below, so it is recorded as an unknown error and the login returns
                // false instead of throwing.
                throw new NotSupportedException("Basic Auth Not Support");
            }

            return true;
        }
        catch (Exception exception)
        {
            errors.AddUnknownError(exception);
            return false;
        }
    }
}
