/*
 * Works out how far a channel server's clock is from local time, for the server that matches a
 * channel marker's host. The result is cached in memory for five minutes. GetOffsetAsync checks
 * the cache first. On a miss, it finds a configured channel source URI with the same host and
 * calls RequestServerTimeOffset. That method connects to the server and stores the offset as a
 * side effect, and GetOffsetAsync then reads the cache again. Zero is returned when no offset
 * could be found, and zero is never cached, so the next call tries again.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Sources;

public class ServerTimeOffsetManager(
    IConfigurationManager configurationManager,
    ILogger<IServerTimeOffsetManager> logger) : IServerTimeOffsetManager
{
    private IConfigurationManager ConfigurationManager { get; } =
        configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));

    private ILogger<IServerTimeOffsetManager> Logger { get; } = logger ?? throw new ArgumentNullException(nameof(logger));

    /// <summary>
    /// The scan frequency only controls background removal. Expired entries are not returned by
    /// TryGetValue whether or not a scan has run yet.
    /// </summary>
    private IMemoryCache TimeSpanDictionary { get; } =
        new MemoryCache(new MemoryCacheOptions { ExpirationScanFrequency = TimeSpan.FromMinutes(3) });

    private async Task RequestServerTimeOffset(Uri uri, CancellationToken cancellationToken)
    {
        DirectConnectedServer? server = null;
        try
        {
            // Only the telrerex scheme is queried. Other schemes store nothing and the lookup
            // falls back to zero.
            if (uri.Scheme == "telrerex")
            {
                // An unregistered scheme with no explicit port reports -1, so a URI without a port
                // is rejected here. The range check also keeps the ushort cast below from
                // wrapping.
                int port = uri.Port;
                if (port <= 0 || port > 65535)
                {
                    Logger.LogWarning("Invalid port in URI: {Uri}", WithoutCredentials(uri));
                    return;
                }

                server = new DirectConnectedServer(uri.Host, (ushort)uri.Port);
                var credentials = uri.GetUsernamePassword();
                server.SetCredentials(credentials.Item1, credentials.Item2);
                // The local time is read before ConnectAsync, so the time spent connecting ends up
                // in the offset. For example, if local time was 12:00:00 and Time plus TimeOffset
                // comes to 12:00:07, the stored offset is seven seconds.
                var currentTime = DateTime.Now;
                await server.ConnectAsync(cancellationToken);
                var timeOffset = server.Time + server.TimeOffset - currentTime;
                var inn = server.Settings.Inn;
                // The same offset is stored under both the server's Inn setting and the URI host,
                // so a later lookup by either key finds it. StoreOffset skips a key that is null
                // or empty.
                StoreOffset(inn, timeOffset);
                StoreOffset(uri.Host, timeOffset);
            }
        }
        catch (TaskCanceledException) { }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Failed to get time offset for URI: {Uri}", WithoutCredentials(uri));
        }
        finally
        {
            // Closing runs even after a failed connect. Close errors are only logged, so they
            // never hide the original outcome.
            try
            {
                server?.Close();
            }
            catch (Exception ex)
            {
                Logger.LogInformation(ex, "Exception occurred while closing DirectConnectedServer for URI: {Uri}", WithoutCredentials(uri));
            }
        }
    }

    private static string WithoutCredentials(Uri uri) =>
        uri.GetComponents(UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.UriEscaped);

    /// <summary>
    /// Filtering with this lets the lookup below construct new Uri without throwing on a malformed
    /// or empty configured value.
    /// </summary>
    private static bool IsWellFormedUriString(string? x) =>
        Uri.IsWellFormedUriString(x, UriKind.Absolute) && !string.IsNullOrEmpty(x);

    public async Task<TimeSpan> GetOffsetAsync(ChannelMarker marker, CancellationToken cancellationToken)
    {
        try
        {
            // The lowercased host is the cache key. It must match the key RequestServerTimeOffset
            // stored from uri.Host.
            var host = marker.GetHost().ToLowerInvariant();

            if (TimeSpanDictionary.TryGetValue(host, out TimeSpan offset))
                return offset;

            // The host match ignores case. When several channels share a host, the first one in
            // the configuration's order is used.
            var uriString = ConfigurationManager.Channels.Values
                .Select(x => x.Source.Uri)
                .Where(IsWellFormedUriString)
                .FirstOrDefault(uri => string.Equals(new Uri(uri!).Host, host, StringComparison.OrdinalIgnoreCase));

            if (uriString is not null)
            {
                await RequestServerTimeOffset(new Uri(uriString), cancellationToken);
                // The request returns nothing. Its only result is what it put into the cache, so
                // the cache is read again here.
                if (TimeSpanDictionary.TryGetValue(host, out TimeSpan offsetRecursive))
                {
                    return offsetRecursive;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, including one from the configuration or the marker, is logged and
            // turned into the zero result below.
            Logger.LogInformation(ex, "Error in GetOffset for marker: {Marker}", marker);
        }

        return TimeSpan.Zero;
    }

    private void StoreOffset(string key, TimeSpan timeOffset) 
    {
        if (string.IsNullOrEmpty(key)) return;
        // Entries expire five minutes after they are written, whether or not they are read in that
        // time.
        TimeSpanDictionary.Set(key, timeOffset, new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5) });
    }
}
