/*
 * Wraps the "ChannelsReserving" HTTP endpoints. They read and replace the channel reserving
 * configuration and the set of backup servers, list the servers and channels that can take part in
 * reserving, and query reserving history. Every method builds a request address with GetUri from a
 * path and an optional query string. It hands that address and the cancellation token to the
 * shared internal HTTP client and returns the client's task unawaited. Reads use GetRequiredAsync
 * and updates use PutAsync, and each paired read and update uses the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

public class ChannelsReservingApi : BaseApi
{
    /// <summary>
    /// Internal, so instances are created only inside this assembly; "ChannelsReserving" is passed
    /// to the base together with the address.
    /// </summary>
    internal ChannelsReservingApi(HttpClientInternal httpClientInternal, Uri address) : 
        base(httpClientInternal, address, "ChannelsReserving")
    {
    }
    public Task<WebRequiredResult<IReadOnlyList<ReservingChannelDescription>>> 
        GetReservingChannelsDescriptionsAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("reservingChannels");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ReservingChannelDescription>>(requestUri, cancellationToken);
    }
    /// <summary>
    /// Sends the whole list as the PUT body to the path that GetReservingChannelsDescriptionsAsync
    /// reads; that read returns ReservingChannelDescription, which adds server and channel titles
    /// to the fields sent here.
    /// </summary>
    public Task<WebOperationResult> UpdateReservingChannelsDescriptionsAsync(
        IReadOnlyList<ReservingChannelConfig> reservingChannels, CancellationToken cancellationToken)
    {
        var requestUri = GetUri("reservingChannels");
        return _httpClientInternal.PutAsync(requestUri, reservingChannels, cancellationToken);
    }

    public Task<WebRequiredResult<IReadOnlyList<VideoServersApi.ChannelDescription>>> 
        GetReservableChannelsAsync(VideoServerId serverId, CancellationToken cancellationToken)
    {
        // The server id is interpolated into the path itself, so its string form becomes the
        // segment before reservableChannels.
        var requestUri = GetUri($"{serverId}/reservableChannels");
        return _httpClientInternal
            .GetRequiredAsync<IReadOnlyList<VideoServersApi.ChannelDescription>>(requestUri, cancellationToken);
    }

    public Task<WebRequiredResult<IReadOnlyList<VideoServersApi.ServersListEntry>>>
        GetBackupServersAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("backupServers");
        return _httpClientInternal
            .GetRequiredAsync<IReadOnlyList<VideoServersApi.ServersListEntry>>(requestUri, cancellationToken);
    }

    public Task<WebRequiredResult<IReadOnlyList<VideoServersApi.ServersListEntry>>>
        GetBackupableServersAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("backupableServers");
        return _httpClientInternal
            .GetRequiredAsync<IReadOnlyList<VideoServersApi.ServersListEntry>>(requestUri, cancellationToken);
    }

    /// <summary>
    /// Takes only server ids, while GetBackupServersAsync on the same path returns full server
    /// entries.
    /// </summary>
    public Task<WebOperationResult> UpdateBackupVideoServersAsync(
        IReadOnlyList<VideoServerId> backupVideoServers, CancellationToken cancellationToken)
    {
        var requestUri = GetUri("backupServers");
        return _httpClientInternal.PutAsync(requestUri, backupVideoServers, cancellationToken);
    }

    public Task<WebRequiredResult<IReadOnlyList<VideoServersApi.ServersListEntry>>>
        GetReservableServersAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("reservableServers");
        return _httpClientInternal
            .GetRequiredAsync<IReadOnlyList<VideoServersApi.ServersListEntry>>(requestUri, cancellationToken);
    }
    /// <summary>
    /// Unlike the parameterless overload, this uses a separate path with the title as a query
    /// parameter and returns tree items that also carry each server's channels.
    /// </summary>
    public Task<WebRequiredResult<IReadOnlyList<FilteredVideoServersTreeItem>>> 
        GetReservableServersAsync(string channelTitle, CancellationToken cancellationToken)
    {
        var requestUri = GetUri("filteredReservableServers", $"channelTitle={channelTitle}");
        return _httpClientInternal
            .GetRequiredAsync<IReadOnlyList<FilteredVideoServersTreeItem>>(requestUri, cancellationToken);
    }
    public Task<WebRequiredResult<IReadOnlyList<ChannelReservingRecord>>> 
        GetHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndexes, 
            DateTime start, DateTime end, CancellationToken cancellationToken)
    {
        // Rebuilding from ticks with Unspecified kind makes the serializer write the ISO 8601 form
        // with no trailing Z or offset, and Trim strips the JSON quotes, so the clock time is sent
        // as given whatever Kind the caller used.
        var startString = JsonSerializer.Serialize(new DateTime(start.Ticks, DateTimeKind.Unspecified)).Trim('\"');
        var endString = JsonSerializer.Serialize(new DateTime(end.Ticks, DateTimeKind.Unspecified)).Trim('\"');
        
        // Each channel index becomes its own c parameter, so indexes 2 and 5 give
        // serverId=…&c=2&c=5&start=…&end=…; an empty list leaves two ampersands side by side.
        var requestUri = GetUri("history", $"serverId={serverId}&{string.Join("&", channelsIndexes.Select(r => $"c={r}"))}" +
            $"&start={startString}&end={endString}");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ChannelReservingRecord>>(requestUri, cancellationToken);
    }
    public Task<WebRequiredResult<IReadOnlyList<ChannelReservingRecord>>> 
        GetHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndexes, 
            DateTime time, CancellationToken cancellationToken)
    {
        var timeString = JsonSerializer.Serialize(new DateTime(time.Ticks, DateTimeKind.Unspecified)).Trim('\"');
        // Formats its single time like the range overload but sends it to history/nearby.
        var requestUri = GetUri("history/nearby", 
            $"serverId={serverId}&{string.Join("&", channelsIndexes.Select(r => $"c={r}"))}" +
            $"&time={timeString}");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ChannelReservingRecord>>(requestUri, cancellationToken);
    }

    public Task<WebRequiredResult<IReadOnlyList<DaysOfChannelHistory>>>
        GetDaysOfHistoryAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndexes, CancellationToken cancellationToken)
    {
        var requestUri = GetUri("historyDays", 
            $"serverId={serverId}&{string.Join("&", channelsIndexes.Select(r => $"c={r}"))}");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<DaysOfChannelHistory>>(requestUri, cancellationToken);
    }

    public record ReservingChannelConfig(VideoServerId VideoServerId, uint ChannelId, uint Priority);
    public record ReservingChannelDescription(VideoServerId VideoServerId, string ServerTitle, 
        uint ChannelId, string ChannelTitle, uint Priority);

    /// <summary>
    /// Adds the server's channels to a server list entry; the type is not positional itself, so its
    /// constructor, Channels property and six-value Deconstruct are written out to match the base's
    /// positional members.
    /// </summary>
    public record FilteredVideoServersTreeItem : VideoServersApi.ServersListEntry
    {
        public FilteredVideoServersTreeItem(VideoServerId Id, ServerAddress RemoteHost, string Title, bool IsConnected, 
            string LastError, IReadOnlyList<VideoServersApi.ChannelDescription> Channels) :
            base(Id, RemoteHost, Title, IsConnected, LastError)
        {
            this.Channels = Channels;
        }
        
        public IReadOnlyList<VideoServersApi.ChannelDescription> Channels { get; init; }

        public void Deconstruct(out VideoServerId Id, out ServerAddress RemoteHost, out string Title, out bool IsConnected,
            out string LastError, out IReadOnlyList<VideoServersApi.ChannelDescription> Channels)
        {
            Id = this.Id;
            RemoteHost = this.RemoteHost;
            Title = this.Title;
            IsConnected = this.IsConnected;
            LastError = this.LastError;
            Channels = this.Channels;
        }
    }
}
