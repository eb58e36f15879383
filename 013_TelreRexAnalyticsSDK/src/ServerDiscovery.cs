/*
 * Finds analytics servers on the local network through SSDP and reports each one through a
 * callback. Each IPv4 address of an up interface runs its own search. Root devices whose
 * description URL contains a fixed marker are fetched and parsed, and those with the expected
 * model name are then queried over HTTP. Everything runs concurrently, and a failure for a host or
 * device only drops that result.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;
using Rssdp;
using Rssdp.Infrastructure;

namespace TelreRex.Analytics.SDK;

public class ServerDiscovery
{
    public Task FindAnalyticsServersAsync(Action<DiscoveredServerInfo> onFoundServerFunc, CancellationToken cancellationToken) {
        // Task.Run unwraps the inner task, so the returned task finishes only after every host and
        // device is done. The token blocks the start if it is already cancelled and reaches the
        // HTTP calls, but not the SSDP search.
        return Task.Run(() => {
            IPAddress[] addresses = GetAllInterfaces();
            IEnumerable<string> hosts = addresses.Where(ia => ia.AddressFamily == AddressFamily.InterNetwork)
                                                 .Select(a => a.ToString());
            return Task.WhenAll(hosts.Select(async host => {
                IEnumerable<DiscoveredSsdpDevice> devices = await SearchDevicesAsync(host).ConfigureAwait(false);
                // Keeping only the root device notification type avoids handling the same device
                // once for each type it announces.
                IEnumerable<DiscoveredSsdpDevice> rootDevices = devices.Where(d => d.NotificationType == "upnp:rootdevice");
                // An ordinal, case-sensitive substring match on the description URL.
                IEnumerable<DiscoveredSsdpDevice> ourDevices = rootDevices.Where(d => d.DescriptionLocation.OriginalString.Contains("telrerex"));
                await Task.WhenAll(
                        ourDevices.Select(async device => {
                            using HttpClient httpClient = HttpMethods.CreateDefaultHttpClient();
                            var server = await GetAnalyticsServerInfosAsync(device, httpClient, cancellationToken).ConfigureAwait(false);
                            // Runs on thread-pool threads and may run concurrently for different
                            // devices; with a null callback, results are discarded.
                            if (server != null) onFoundServerFunc?.Invoke(server);
                        }))
                    .ConfigureAwait(false);
            }));
        }, cancellationToken);
    }

    /// <summary>
    /// Returns the addresses of every interface that is up, both IPv4 and IPv6; the caller filters
    /// by address family.
    /// </summary>
    private static IPAddress[] GetAllInterfaces() {
        return NetworkInterface.GetAllNetworkInterfaces()
                                                     .Where(i => i.OperationalStatus == OperationalStatus.Up)
                                                     .Select(i => i.GetIPProperties())
                                                     .SelectMany(p => p.UnicastAddresses)
                                                     .Select(a => a.Address)
                                                     .ToArray();
    }

    /// <summary>
    /// Returns null when the fetch, the parse or the server query throws, or when the model name
    /// differs. The caller skips null results.
    /// </summary>
    private static async Task<DiscoveredServerInfo> GetAnalyticsServerInfosAsync(DiscoveredSsdpDevice device, HttpClient httpClient,
                                                                                 CancellationToken cancellationToken) {
        try {
            SsdpRootDevice result = await GetDeviceInfoAsync(device, httpClient, cancellationToken).ConfigureAwait(false);
            if (result.ModelName != SsdpDescriptionConstants.ModelName)
                return null;
            return await RootDeviceToServerInfoAsync(result, cancellationToken).ConfigureAwait(false);
        } catch (Exception) {
            return null;
        }
    }

    private static async Task<SsdpRootDevice> GetDeviceInfoAsync(DiscoveredSsdpDevice device, HttpClient httpClient,
                                                                 CancellationToken cancellationToken) {
        using HttpResponseMessage response = await httpClient.GetAsync(device.DescriptionLocation, cancellationToken).ConfigureAwait(false);
        // A non-success status throws here and is caught by the caller.
        response.EnsureSuccessStatusCode();
        string description = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return new SsdpRootDevice(device.DescriptionLocation, device.CacheLifetime, description);
    }

    /// <summary>
    /// The socket factory is bound to the given local address, so the search goes out through that
    /// interface. Any failure gives an empty list instead of ending the whole discovery.
    /// </summary>
    private static async Task<IEnumerable<DiscoveredSsdpDevice>> SearchDevicesAsync(string address) {
        try {
            using SsdpCommunicationsServer server = new SsdpCommunicationsServer(new SocketFactory(address));
            using SsdpDeviceLocator deviceLocator = new SsdpDeviceLocator(server);
            return await deviceLocator.SearchAsync().ConfigureAwait(false);
        } catch (Exception) {
            return Array.Empty<DiscoveredSsdpDevice>();
        }
    }

    private static async Task<DiscoveredServerInfo> RootDeviceToServerInfoAsync(SsdpRootDevice device, CancellationToken cancellationToken) {
        // Keeps only the host and port of the description location, under http. A description at
        // any path on port 8080 gives that host and port 8080 with no path.
        var serverUri = new Uri("http://" + device.Location.Authority);
        // Each server query may take up to 30 seconds.
        var request = new RequestParameters { ServerAddress = serverUri, Timeout = TimeSpan.FromSeconds(30) };
        var serviceHttp = await AnalyticServiceHttp.CreateAsync(request, cancellationToken);
        var serverInfo = await serviceHttp.Server
                                          .GetServerInfoAsync(cancellationToken)
                                          .ConfigureAwait(false);
        return new DiscoveredServerInfo {
            Name = serverInfo.Name,
            ServerID = serverInfo.ServerID,
            ServerUri = serverUri,
            IsArm = serverInfo.IsArm
        };
    }
}
