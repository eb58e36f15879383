/*
 * Immutable holder for a login, a password and a connection report factory. The constructor
 * rejects null for each of the three arguments, but empty login or password strings pass.
 */
using System;

namespace TelreRex.Client.SDK
{
    public sealed class ServerConnectionInfo
    {
        public string Login { get; }
        public string Password { get; }
        public IConnectionReportFactory ConnectionReportFactory { get; }

        public ServerConnectionInfo(string login, string password, IConnectionReportFactory connectionReportFactory)
        {
            Login = login ?? throw new ArgumentNullException(nameof(login));
            Password = password ?? throw new ArgumentNullException(nameof(password));
            ConnectionReportFactory = connectionReportFactory ?? throw new ArgumentNullException(nameof(connectionReportFactory));
        }
    }
}
