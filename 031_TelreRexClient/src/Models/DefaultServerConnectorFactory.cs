using System;

using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// Every connector it builds retries with growing delays and reads its credentials whenever a
    /// connection is made.
    /// </summary>
    public class DefaultServerConnectorFactory : IServerConnectorFactory
    {
        private ICurrentUser CurrentUser { get; }
        private IAlternativeUsersService AlternativeUsersService { get; }
        private ServerConnectorReporter ServerConnectorReporter { get; }

        public DefaultServerConnectorFactory(ICurrentUser currentUser, 
            IAlternativeUsersService alternativeUsersService,
            ServerConnectorReporter serverConnectorReporter)
        {
            CurrentUser = currentUser ?? throw new ArgumentNullException(nameof(currentUser));
            AlternativeUsersService = alternativeUsersService ?? throw new ArgumentNullException(nameof(alternativeUsersService));
            ServerConnectorReporter = serverConnectorReporter ?? throw new ArgumentNullException(nameof(serverConnectorReporter));
        }

        public IServerConnector CreateServerConnector(IServer server)
        {
            return new AutoRetryServerConnector(server,
                ServerConnectorReporter,
                new FibonacciRetryPolicy(),
                GetServerConnectionInfo);
        }

        private ServerConnectionInfo GetServerConnectionInfo(IServer server)
        {
            // An alternative user set for this server overrides the current user.
            var alternativeUser = 
                AlternativeUsersService.GetUser(server.Marker) ?? CurrentUser;
            var (login, password) = (alternativeUser.LoginName, alternativeUser.Password);
            return new ServerConnectionInfo(login, password, ConnectionReportFactory.Instance);
        }
    }
}
