/*
 * Gives the SDK the scheme names and connection defaults for adding this server type, and builds a
 * server object from a marker.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.UnifiedVideoApiClient;
using TelreRex.UnifiedVideoServer.Properties;

namespace TelreRex.UnifiedVideoServer
{
    internal class ServerFactory : IServerFactory
    {
        #region Implementation of IServerFactory

        public string Scheme
        {
            get
            {
                return "uv";
            }
        }

        public string UniqueScheme
        {
            get
            {
                return "uvid";
            }
        }

        public string AddServerDescription
        {
            get
            {
                return Resources.AnalyticsServerDescription;
            }
        }

        public string DefaultHost
        {
            get
            {
                return "192.168.0.100";
            }
        }

        public ushort DefaultPort
        {
            get
            {
                // This is the same port that UnifiedVideoServer falls back to when the marker
                // carries no port.
                return 7004;
            }
        }

        public int SortOrder
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Creation never fails and does no network I/O. The server only stores the marker and
        /// reporter here, and its ConnectAsync contacts the device later.
        /// </summary>
        public Task<IServer> TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken
            cancellationToken)
        {
            return Task.FromResult<IServer>(new UnifiedVideoServer(marker, reporter));

        }

        #endregion
    }
}
