/*
 * Connects the client to one video server over HTTP and exposes its cameras as channels.
 * ConnectAsync creates the HTTP client and a status checker and reads the device info and camera
 * list once. It then fills in the server's identity, builds the channels and fetches each
 * channel's live RTSP address. Finally it starts the checker, which reports changed settings or
 * disconnects. A non-null Client marks a connection in progress or made, and Disconnect clears it.
 * Each failure kind is recorded in the error list and mapped to its own connection report.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Helpers;
using TelreRex.UICommon;
using TelreRex.UnifiedVideoApiClient;
using TelreRex.UnifiedVideoApiClient.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.UnifiedVideoServer
{
    public class UnifiedVideoServer : ServerBase
    {
        private readonly ConnectionErrors _connectionErrors;
        private readonly Lifetime _lifetime;
        private ServerStatusChecker _checker;

        private IServerReporter Reporter { get; }
        private HttpVideoClient Client { get; set; }

        public Uri ServerUri { get; }

        public UnifiedVideoServer(Marker marker, IServerReporter reporter)
        {
            _lifetime = new Lifetime();

            Marker = marker ?? throw new ArgumentNullException(nameof(marker));
            // This marker is built before the serial number is known. ConstructServer replaces it
            // once the device info has set Uuid.
            UniqueMarker = Marker.ForServer(UnifiedServerPlugin.UniqueSchemeName, Uuid, 0);

            var host = Marker.Host;
            int port = Marker.Port ?? 7004;
            ServerUri = new Uri($"http://{host}:{port}");

            Archive = null;
            _connectionErrors = new ConnectionErrors(ErrorsContainer);
            Reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
        }

        public override async Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            // Client doubles as the connected flag. Disconnect resets it to null, which allows the
            // next ConnectAsync.
            if (Client is not null)
                throw new InvalidOperationException("Server is already connected!");

            var connectionReportFactory = info.ConnectionReportFactory;

            try
            {
                _connectionErrors.Clear();
                ServerState = ServerState.Connecting;
                Client = new HttpVideoClient(new VideoOptions()
                {
                    BaseUri = ServerUri.AbsoluteUri,
                    Login = info.Login,
                    Password = info.Password,
                });

                // License errors go to a container of their own, while connection errors are
                // shared with this server's ErrorsContainer.
                _checker = new ServerStatusChecker(Client, _connectionErrors, new LicenseErrors(new ErrorsContainer()));
                _connectionErrors.Clear();
                ServerState = ServerState.Connecting;

                var status = await _checker.GetStatusAsync(cancellationToken);
                // Null means the checker has already recorded the error. Disconnect drops the
                // client so a later attempt can start fresh.
                if (status == null)
                {
                    Disconnect();
                    return connectionReportFactory.CreateUnavailable();
                }

                // This must run before ConstructChannels, because each channel reads the server
                // name and markers in its constructor.
                ConstructServer(status.ServerInfo);
                var channels = ConstructChannels(status.Channels);
                // Addresses are filled in before Channels is published. Every exposed channel
                // therefore already has its live address, or its URL failure has been reported.
                await UrlsFillingAsync(channels, cancellationToken);

                Channels = channels;
                // The checker is given the status just read as its starting point. Its failure
                // callback disconnects the server.
                _checker.Start(status, () => Reporter.OnSettingsChanged(this), Disconnect);
                ServerState = ServerState.Connected;

                return connectionReportFactory.CreateSuccess();
            }
            catch (OperationCanceledException)
            {
                // Cancellation, including the cancellation the checker rethrows for the token, is
                // reported as a server that does not respond.
                _connectionErrors.AddOperationCanceledError();
                Disconnect();
                return connectionReportFactory.CreateNotResponding();
            }
            catch (System.Net.Http.HttpRequestException e) when (e.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // A 401 from any request, including the status read the checker lets through,
                // becomes an invalid-credentials report.
                _connectionErrors.AddUnauthorizedAccessError();
                Disconnect();
                return connectionReportFactory.CreateInvalidCredential();
            }
            catch (Exception ex)
            {
                // Any other failure, such as one from building channels or fetching a live URL,
                // becomes an unknown-error report.
                _connectionErrors.AddUnknownError(ex);
                Disconnect();
                return connectionReportFactory.CreateUnknownError(ex);
            }
        }

        private async Task UrlsFillingAsync(IReadOnlyList<IServerChannel> channels, CancellationToken cancellationToken)
        {
            // The cast holds because ConstructChannels creates only UnifiedChannel objects.
            foreach (UnifiedChannel serverChannel in channels)
            {
                // A failed request is not caught in this method, so it ends the whole connection
                // attempt in ConnectAsync.
                var liveSource = await Client.GetLiveUrlAsync(serverChannel.ChannelID, cancellationToken);
                try
                {
                    serverChannel.LiveSource = new Uri(liveSource.Url);
                }
                catch (Exception)
                {
                    // An unparsable or null URL is reported without a channel marker, and that
                    // channel keeps a null live source. The remaining channels still get their
                    // addresses.
                    Reporter.UnknownError(Marker.Empty, new Exception($"Invalid rtsp-url '{liveSource.Url}'!"));
                }
            }
        }

        public override void Disconnect()
        {
            ServerState = ServerState.Disconnected;
            // The null-conditional call lets Disconnect run even when no client was created.
            Client?.Dispose();
            Client = null;

            _lifetime.Dispose();
        }

        public override bool CheckForDuplicates(IReadOnlyList<IServer> otherServers)
        {
            // Only servers of this type count, and they are duplicates when they share the Uuid
            // that ConstructServer takes from the device serial number.
            var servers = otherServers.OfType<UnifiedVideoServer>()
                .Where(server => server.Uuid == Uuid).ToArray();

            bool hasDuplicates = servers.Any();
            // Only the duplicate case is recorded, and the record lists every matching server.
            if (hasDuplicates)
                _connectionErrors.AddDuplicateConnectionError(servers);

            return hasDuplicates;
        }

        private IReadOnlyList<IServerChannel> ConstructChannels(Cameras cameras)
        {
            // Builds one channel per camera, in the server's order, before any live address is
            // known.
            return cameras.List
                .Select(camera => new UnifiedChannel(camera, this))
                .ToList();
        }

        private void ConstructServer(DeviceInfo info)
        {
            // For model M at host h, the name is "M (h)".
            Name = $"{info.Model} ({ServerUri.Host})";
            Uuid = info.SerialNumber;
            Host = ServerUri.Host;
            // ServerUri always has an explicit port, taken either from the marker or from 7004, so
            // this is never a scheme default.
            Port = (uint)ServerUri.Port;
            // The version is parsed from the serial number.
            Version = VersionEx.Parse(info.SerialNumber);
            // With the serial number now in Uuid and port 0, the unique marker depends on the
            // device and not on the address it was reached at.
            UniqueMarker = Marker.ForServer(UnifiedServerPlugin.UniqueSchemeName, Uuid, (ushort)0);
        }
    }
}
