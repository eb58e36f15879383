/*
 * Wraps the web API's video server endpoints. Each method builds a request URI through the base
 * class's GetUri, under the "VideoServers" segment given to the constructor, and hands it to the
 * shared internal HTTP client along with the caller's cancellation token. Reads return
 * WebRequiredResult lists of the nested record types, and changes return a WebOperationResult.
 * Server-scoped calls nest their paths under the server id: channels, then the pins of one
 * channel, and user events.
 */
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;
using System.Collections.Generic;

namespace TelreRex.Enterprise.SDK.API;

public class VideoServersApi : BaseApi
{
    /// <summary>
    /// The constructor is internal, so only code inside the SDK assembly can create this class,
    /// passing in the shared client and the base address.
    /// </summary>
    internal VideoServersApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "VideoServers") { }

    public record RequestsListEntry(DateTime TimeStamp, VideoServerId Id, ServerAddress RemoteHost, string Title);

    /// <summary>
    /// Adds the count of license-approved channels to ServersListEntry; the count is null when
    /// absent.
    /// </summary>
    public record LicensedServersListEntry(VideoServerId Id, ServerAddress RemoteHost, string Title, bool IsConnected, string? LastError, uint? LicenseApprovedChannelsCount) : ServersListEntry(Id, RemoteHost, Title, IsConnected, LastError);
    /// <summary>
    /// Keeps RemoteHost at this level and forwards the other four values to the generic base record
    /// keyed by VideoServerId.
    /// </summary>
    public record ServersListEntry(VideoServerId Id, ServerAddress RemoteHost, string Title, bool IsConnected, string? LastError) : ServersListEntry<VideoServerId>(Id, Title, IsConnected, LastError);

    public Task<WebRequiredResult<IReadOnlyList<RequestsListEntry>>> GetRequestsListAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri("new", string.Empty);
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<RequestsListEntry>>(requestUri, cancellationToken);
    }

    public Task<WebOperationResult> ClearRequestsListAsync(CancellationToken cancellationToken)
    {
        // Uses the same "new" segment as GetRequestsListAsync, so GET on that route lists the
        // request entries and DELETE clears them.
        var requestUri = GetUri("new", string.Empty);
        return _httpClientInternal.DeleteAsync(requestUri, cancellationToken);
    }

    public Task<WebRequiredResult<IReadOnlyList<ServersListEntry>>> GetConfiguredAsync(CancellationToken cancellationToken)
    {
        var requestUri = GetUri(string.Empty, string.Empty);
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ServersListEntry>>(requestUri, cancellationToken);
    }

    public Task<WebOperationResult> SetConfiguredAsync(VideoServerId serverId, ChangePasswordRequest changePassword, CancellationToken cancellationToken)
    {
        // Posts the ChangePasswordRequest body to the server's own route, whereas
        // UpdatePasswordAsync patches the nested password route.
        var requestUri = GetUri(serverId.ToString(), string.Empty);
        return _httpClientInternal.PostOperationAsync(requestUri, changePassword, cancellationToken);
    }

    public Task<WebOperationResult> UpdatePasswordAsync(VideoServerId serverId, ChangePasswordRequest changePassword, CancellationToken cancellationToken)
    {
        var requestUri = GetUri($"{serverId}/password", string.Empty);
        return _httpClientInternal.PatchAsync(requestUri, changePassword, cancellationToken);
    }

    public Task<WebOperationResult> RemoveConfiguredAsync(VideoServerId serverId, bool updateUsers, CancellationToken cancellationToken)
    {
        // The bool is formatted by ToString, so true yields the query updateUsers=True.
        var requestUri = GetUri(serverId.ToString(), $"updateUsers={updateUsers}");
        return _httpClientInternal.DeleteAsync(requestUri, cancellationToken);
    }

    public record ChannelDescription(uint Id, string Title);
    public Task<WebRequiredResult<IReadOnlyList<ChannelDescription>>> GetChannelsListAsync(VideoServerId serverId, CancellationToken cancellationToken)
    {
        var requestUri = GetUri($"{serverId}/channels", string.Empty);
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ChannelDescription>>(requestUri, cancellationToken);
    }

    public record ChannelPinDescription(uint Id, string Title);
    public Task<WebRequiredResult<IReadOnlyList<ChannelPinDescription>>> GetChannelPins(VideoServerId serverId, uint channelId, CancellationToken cancellationToken)
    {
        // Pins belong to one channel, so the path nests the channel id under the server id;
        // channel 5 gives the server id followed by channels/5/pins.
        var requestUri = GetUri($"{serverId}/channels/{channelId}/pins", string.Empty);
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ChannelPinDescription>>(requestUri, cancellationToken);
    }

    public record UserEventDescription(int Id, string Title);
    public Task<WebRequiredResult<IReadOnlyList<UserEventDescription>>> GetUserEventsAsync(VideoServerId serverId, CancellationToken cancellationToken)
    {
        var requestUri = GetUri($"{serverId}/userEvents", string.Empty);
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<UserEventDescription>>(requestUri, cancellationToken);
    }
}
