// Stand-in for Rssdp's SsdpDeviceLocator: an M-SEARCH for all devices and the answers that come back.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Rssdp.Infrastructure;

namespace Rssdp;

public sealed class SsdpDeviceLocator : IDisposable
{
    private static readonly TimeSpan SearchWaitTime = TimeSpan.FromSeconds(2);

    private readonly SsdpCommunicationsServer _communicationsServer;

    public SsdpDeviceLocator(SsdpCommunicationsServer communicationsServer) => _communicationsServer = communicationsServer;

    /// <summary>
    /// Searches for every device and returns, once the devices have had the wait time to answer,
    /// each one that answered, once per search target.
    /// </summary>
    public async Task<IEnumerable<DiscoveredSsdpDevice>> SearchAsync()
    {
        var devices = new ConcurrentDictionary<(string, string), DiscoveredSsdpDevice>();
        void OnResponse(string response)
        {
            if (TryParse(response) is { } device)
                devices.TryAdd((device.Usn, device.NotificationType), device);
        }

        _communicationsServer.ResponseReceived += OnResponse;
        try
        {
            await _communicationsServer.SendMulticastMessageAsync(
                "M-SEARCH * HTTP/1.1\r\n" +
                $"HOST: {SsdpCommunicationsServer.MulticastEndPoint}\r\n" +
                "MAN: \"ssdp:discover\"\r\n" +
                $"MX: {(int)SearchWaitTime.TotalSeconds}\r\n" +
                "ST: ssdp:all\r\n\r\n").ConfigureAwait(false);
            await Task.Delay(SearchWaitTime).ConfigureAwait(false);
        }
        finally
        {
            _communicationsServer.ResponseReceived -= OnResponse;
        }
        return devices.Values.ToArray();
    }

    /// <summary>
    /// An answer is an HTTP 200 response whose headers name the search target, the device and its
    /// description; anything else is not an answer.
    /// </summary>
    private static DiscoveredSsdpDevice? TryParse(string response)
    {
        var lines = response.Split("\r\n");
        if (!lines[0].StartsWith("HTTP/1.1 200", StringComparison.OrdinalIgnoreCase))
            return null;
        var headers = lines.Skip(1).Select(l => l.Split(':', 2)).Where(p => p.Length == 2)
            .GroupBy(p => p[0].Trim(), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First()[1].Trim(), StringComparer.OrdinalIgnoreCase);
        if (!headers.TryGetValue("ST", out var st) || !headers.TryGetValue("LOCATION", out var location)
            || !Uri.TryCreate(location, UriKind.Absolute, out var uri))
            return null;
        var maxAge = headers.TryGetValue("CACHE-CONTROL", out var cache) ? Regex.Match(cache, @"max-age\s*=\s*(\d+)") : Match.Empty;
        return new DiscoveredSsdpDevice
        {
            NotificationType = st,
            Usn = headers.GetValueOrDefault("USN", ""),
            DescriptionLocation = uri,
            CacheLifetime = maxAge.Success ? TimeSpan.FromSeconds(int.Parse(maxAge.Groups[1].Value)) : TimeSpan.Zero
        };
    }

    public void Dispose()
    {
    }
}
