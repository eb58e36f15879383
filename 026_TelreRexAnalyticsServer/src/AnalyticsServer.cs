/*
 * Base for an analytics server connection. The constructor fixes the HTTP address from the marker,
 * and ConnectAsync builds a status checker, fetches the server status, fills in the server
 * identity and channels from it, then starts the checker and analytics. Each kind of failure is
 * mapped to an error entry and a connection report. Login is left to subclasses through
 * LoginAction, which reaches the checker inside its connection handler. Disconnect clears the
 * Bearer, checker, analytics and channels. It runs on every failed connect and is also handed to
 * the checker as a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Helpers;
using Microsoft.Extensions.Logging;

namespace TelreRex.AnalyticsServer
{
    public abstract class AnalyticsServer : ServerBase
    {
        private Version _apiVersion;
        private readonly ConnectionErrors _connectionErrors;
        private readonly LicenseErrors _licenseErrors;
        /// <summary>
        /// Recreated on each ConnectAsync and disposed and nulled by Disconnect, so it is null
        /// after a failed connect or a disconnect.
        /// </summary>
        private AnalyticsServerChecker _checker;

        private IServerReporter Reporter { get; }
        public AnalyticServiceHttp HttpService { get; }
        public Uri ServerUri { get; }
        public Bearer Bearer { get; protected set; }
        public ServerUser ServerUser { get; set; }

        public Version ApiVersion
        {
            get => _apiVersion;
            private set => SetProperty(ref _apiVersion, value);
        }

        protected AnalyticsServer(Marker marker, IServerReporter reporter, ILoggerFactory loggerFactory)
        {
            _apiVersion = new Version(1, 0, 0, 0);
            Marker = marker ?? throw new ArgumentNullException(nameof(marker));
            UniqueMarker = Marker;

            var host = Marker.Host;
            var port = Marker.Port ?? 5000;
            ServerUri = new Uri($"http://{host}:{port}");

            Reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
            HttpService = AnalyticServiceHttp.Create();
            // The calls that take no parameters (the device-activity report) go to this server.
            HttpService.RequestParameters.ServerAddress = ServerUri;

            // Both error sets write into the base ErrorsContainer. Disconnect clears only the
            // license errors, so connection errors stay visible after a failed connect.
            _connectionErrors = new ConnectionErrors(ErrorsContainer);
            _licenseErrors = new LicenseErrors(ErrorsContainer);

            Analytics = new ServerAnalytics(this, loggerFactory);
        }

        public override async Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken)
        {
            var reportFactory = info.ConnectionReportFactory;
            try
            {
                // The handler pairs the server URI with the subclass LoginAction, which is how the
                // checker reaches the authentication step.
                var handler = new AnalyticsServerChecker.ConnectionHandler(ServerUri, LoginAction);
                _checker = new AnalyticsServerChecker(HttpService, _connectionErrors, _licenseErrors, handler);

                // Errors from a previous attempt are cleared before the state turns to Connecting.
                _connectionErrors.Clear();
                _licenseErrors.Clear();
                ServerState = ServerState.Connecting;
                var status = await _checker.GetStatusAsync(cancellationToken).ConfigureAwait(false);
                // A null status is treated as rejected credentials: an unauthorized error is
                // recorded, partial state is torn down and an auth-error report is returned.
                if (status is null)
                {
                    _connectionErrors.AddUnauthorizedAccessError();
                    Disconnect();
                    return reportFactory.CreateAuthError();
                }

                // Identity must be set before channels are built, because each AnalyticsChannel
                // reads the server's UniqueMarker and Name in its constructor.
                ConstructServer(status.ServerInfo);
                Channels = ConstructChannels(status.Channels);

                // The checker receives the settings-changed report as one callback and Disconnect
                // as the other.
                _checker.Start(status, () => Reporter.OnSettingsChanged(this), Disconnect);

                ((ServerAnalytics)Analytics).Start();
                ServerState = ServerState.ChannelsLoaded;
                return reportFactory.CreateSuccess();
            }
            catch (OperationCanceledException)
            {
                // Each catch records its error, calls Disconnect to undo any partial setup and
                // returns the matching report. Cancellation, connect failures and HTTP timeouts
                // all become a not-responding report.
                _connectionErrors.AddOperationCanceledError();
                Disconnect();
                return reportFactory.CreateNotResponding();
            }
            catch (UnauthorizedAccessException)
            {
                _connectionErrors.AddUnauthorizedAccessError();
                Disconnect();
                return reportFactory.CreateInvalidCredential();
            }
            catch (NotAuthException exception)
            {
                // A NotAuthException keeps its message as a permission error.
                _connectionErrors.AddPermissionError(exception.Message);
                Disconnect();
                return reportFactory.CreateAuthError();
            }
            catch (ConnectFailureException)
            {
                _connectionErrors.AddServerUnavailableError();
                Disconnect();
                return reportFactory.CreateNotResponding();
            }
            catch (HttpTimeoutException)
            {
                _connectionErrors.AddServerUnavailableError();
                Disconnect();
                return reportFactory.CreateNotResponding();
            }
            catch (Exception exception)
            {
                _connectionErrors.AddUnknownError(exception);
                Disconnect();
                return reportFactory.CreateUnknownError(exception);
            }
        }

        private void ConstructServer(ServerInfo info)
        {
            Name = info.Name;
            Uuid = info.ServerID;
            Host = ServerUri.Host;
            // Host and Port come from ServerUri rather than from the server's reply, so they stay
            // equal to the address built from the marker.
            Port = (uint)ServerUri.Port;
            Version = VersionEx.Parse(info.Version);
            ApiVersion = VersionEx.Parse(info.ApiVersion);
            // Replaces the address-based UniqueMarker set in the constructor with one keyed by the
            // server's reported ServerID.
            UniqueMarker = Marker.ForServer("nvaid", Uuid);
        }

        private IReadOnlyList<IServerChannel> ConstructChannels(IReadOnlyList<ChannelInfo> channels)
        {
            return channels.Select(c => new AnalyticsChannel(c, this)).Cast<IServerChannel>().ToList();
        }

        public override void Disconnect()
        {
            // Clearing the token first makes the next subclass LoginAction fetch a new one instead
            // of returning early.
            Bearer = null;

            // Disconnect can run before any connect or twice in a row, so the checker is
            // null-checked.
            if (_checker is not null)
            {
                _checker.Dispose();
                _checker = null;
            }

            ((ServerAnalytics)Analytics).Stop();
            ClearChannels();
            _licenseErrors.Clear();
            ServerState = ServerState.Disconnected;
        }

        public override bool CheckForDuplicates(IReadOnlyList<IServer> otherServers)
        {
            // Counts as a duplicate any other AnalyticsServer with the same Host and Port,
            // whatever its subclass or credentials.
            var duplicateServers = otherServers.OfType<AnalyticsServer>()
                .Where(server => server.Port == Port && server.Host == Host).ToArray();

            var hasDuplicates = duplicateServers.Length != 0;

            if (hasDuplicates)
            {
                _connectionErrors.AddDuplicateConnectionError(duplicateServers);
            }

            return hasDuplicates;
        }

        /// <summary>
        /// Returns true once the subclass holds a usable Bearer; returns false after recording its
        /// own error in errors.
        /// </summary>
        protected abstract Task<bool> LoginAction(RequestParameters parameters, ServerInfo serverInfo,
            ConnectionErrors errors, CancellationToken cancellationToken);

        internal IAnalyzer GetAnalyzer(int channelID)
        {
            // Returns null when no channel has that ID.
            return Channels.FirstOrDefault(ch => ch.ChannelID == channelID) as AnalyticsChannel;
        }

        /// <summary>
        /// The checker reacts first, then the reporter is told the connection was lost, with the
        /// exception.
        /// </summary>
        internal void OnRealtimeEventSubscriptionFailed(Exception exception)
        {
            _checker?.OnRealtimeEventSubscriptionFailed();
            Reporter.OnConnectionLost(this, exception);
        }
    }
}
