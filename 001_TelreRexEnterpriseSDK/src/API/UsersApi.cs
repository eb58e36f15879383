using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;
using static TelreRex.Enterprise.SDK.Models.LocalSecurityApi;
using static TelreRex.Enterprise.SDK.Models.PermissionsApi;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Client for the "Users" resource; every path below is relative to that segment, and each call
/// returns the result wrapper from the internal HTTP client rather than throwing on a non-success
/// status.
/// </summary>
public class UsersApi : BaseApi
{
    /// <summary>
    /// Only code inside this assembly can create the client, so it always shares the caller's
    /// configured internal HTTP client and base address.
    /// </summary>
    internal UsersApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "Users")
    { }

    /// <summary>
    /// Gets list of users or groups tree items
    /// </summary>
    /// <param name="objectGuid">id of parent group</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>response item with status code and required values</returns>
    /// <exception cref="ArgumentNullException">thrown when provided query parameters are empty</exception>
    /// <exception cref="ArgumentException">thrown when provided queryParamName is null or empty</exception>
    public async Task<WebRequiredResult<IReadOnlyList<UsersTreeItem>>> GetTreeItemsAsync(UserGroupId? objectGuid, CancellationToken cancellationToken)
    {
        // A null parent sends no query, so the request asks for the items without a parent filter;
        // a non-null id is written through its own ToString.
        var uri = GetUri("tree", objectGuid is null ? string.Empty : $"objectGuid={objectGuid}");
        return await _httpClientInternal.GetRequiredAsync<IReadOnlyList<UsersTreeItem>>(uri, cancellationToken);
    }
    
    /// <summary>
    /// Gets list of online users
    /// </summary>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>response item with status code and required values</returns>
    /// <exception cref="ArgumentNullException">thrown when provided query parameters are empty</exception>
    /// <exception cref="ArgumentException">thrown when provided queryParamName is null or empty</exception>
    public Task<WebRequiredResult<IReadOnlyList<ConnectedUser>>> GetOnlineUsersAsync(CancellationToken cancellationToken)
    {
        var uri = GetUri("online", string.Empty);
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ConnectedUser>>(uri, cancellationToken);
    }

    /// <summary>
    /// Gets certain group or user by the provided name
    /// </summary>
    /// <param name="filter">filter string</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>response item with status code and required values</returns>
    /// <exception cref="ArgumentNullException">thrown when provided query parameters are empty</exception>
    /// <exception cref="ArgumentException">thrown when provided queryParamName is null or empty</exception>
    public Task<WebRequiredResult<IReadOnlyList<UsersTreeItem>>> GetUsersByNameAsync(string? filter, CancellationToken cancellationToken)
    {
        // The filter text is placed into the query as given, without escaping, so characters such
        // as '&' or '=' in a name change the query the server sees. A null filter sends no filter
        // parameter at all.
        var uri = GetUri(string.Empty, filter is null ? string.Empty : $"filter={filter}");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<UsersTreeItem>>(uri, cancellationToken);
    }

    /// <summary>
    /// Lists the video servers tied to one user, addressed by the user id in the path.
    /// </summary>
    public Task<WebRequiredResult<IReadOnlyList<VideoServersListEntry>>> GetVideoServersAsync(UserId userId, CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}/VideoServers", string.Empty);
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<VideoServersListEntry>>(uri, cancellationToken);
    }

    /// <summary>
    /// Maps numeric user ids local to one video server to names; the result is keyed by the same
    /// ids that were sent.
    /// </summary>
    public Task<WebRequiredResult<IReadOnlyDictionary<uint, string>>> MatchInternalIdAsync(
        VideoServerId videoServerId,
        IEnumerable<uint> internalUserIds,
        CancellationToken cancellationToken)
    {
        // Each id becomes its own "ids=" pair, so the server receives a repeated query parameter;
        // for ids 5 and 9 this yields "ids=5&ids=9". An empty sequence yields an empty string,
        // leaving a trailing '&' after the server id.
        var concatenizedIdsString = string.Join(
            '&',
            internalUserIds.Select(x => $"ids={x}")
        );

        // The joined ids are appended after the server id with '&', so the query must not be built
        // with a single name/value helper here.
        var uri = GetUri("NamesMatching", $"videoServerId={videoServerId}&{concatenizedIdsString}");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyDictionary<uint, string>>(uri, cancellationToken);
    }

    /// <summary>
    /// Reads one user's rights on a single video server, chosen by the serverId query value.
    /// </summary>
    public Task<WebRequiredResult<VideoServerPermissions>> GetVideoServerPermissionsAsync(
        UserId userId,
        VideoServerId serverId,
        CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}/permissions/video", $"serverId={serverId}");
        return _httpClientInternal.GetRequiredAsync<VideoServerPermissions>(uri, cancellationToken);
    }

    public Task<WebRequiredResult<IReadOnlyList<ChannelsPermissionsResponseItem>>> GetVideoServersChannelsPermissionsAsync(
        UserId userId,
        IReadOnlyList<VideoServerChannelId> channels,
        CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}/permissions/video/channels", string.Empty);
        // Channel ids go in a POST body rather than the query, so a long list of channels does not
        // lengthen the URL.
        return _httpClientInternal.PostRequiredAsync<IReadOnlyList<VideoServerChannelId>, IReadOnlyList<ChannelsPermissionsResponseItem>>(
            uri,
            channels,
            cancellationToken
        );
    }

    /// <summary>
    /// Same pattern as the video rights call, but for an analytics server.
    /// </summary>
    public Task<WebRequiredResult<AnalyticsServerPermissions>> GetAnalyticsServerPermissionsAsync(
        UserId userId,
        AnalyticsServerId serverId,
        CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}/permissions/analytics", $"serverId={serverId}");
        return _httpClientInternal.GetRequiredAsync<AnalyticsServerPermissions>(uri, cancellationToken);
    }

    /// <summary>
    /// Same pattern as the video rights call, but for a recorder server.
    /// </summary>
    public Task<WebRequiredResult<NvrServerPermissions>> GetNvrServerPermissionsAsync(
        UserId userId,
        NvrServerId serverId,
        CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}/permissions/nvr", $"serverId={serverId}");
        return _httpClientInternal.GetRequiredAsync<NvrServerPermissions>(uri, cancellationToken);
    }

    /// <summary>
    /// Gets user local security settings, i.e. userName and password
    /// </summary>
    /// <param name="userId">user id</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>response item with status code and required values</returns>
    public async Task<WebRequiredResult<LocalSecurity>> GetLocalSecurityAsync(
        UserId userId,
        CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}/localSecurity", string.Empty);
        return await _httpClientInternal.GetRequiredAsync<LocalSecurity>(uri, cancellationToken);
    }

    /// <summary>
    /// Adds new user
    /// </summary>
    /// <param name="addUserRequest">new user information</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>WebRequiredResult object containing basic user information</returns>
    public Task<WebRequiredResult<User>> AddUserAsync(AddUserRequest addUserRequest, CancellationToken cancellationToken)
    {
        // Both parts are empty, so the POST goes to the bare resource address.
        var uri = GetUri(string.Empty, string.Empty);
        return _httpClientInternal.PostRequiredAsync<AddUserRequest, User>(uri, addUserRequest, cancellationToken);
    }

    /// <summary>
    /// Updates existing user
    /// </summary>
    /// <param name="userId">user id</param>
    /// <param name="updateUserRequest">updated user information</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>operation result object</returns>
    public Task<WebOperationResult> UpdateAsync(UserId userId, UpdateUserRequest updateUserRequest, CancellationToken cancellationToken)
    {
        // The user id alone forms the path; the same address is used for delete.
        var uri = GetUri($"{userId}", string.Empty);
        return _httpClientInternal.PatchAsync(uri, updateUserRequest, cancellationToken);
    }

    /// <summary>
    /// Update local security settings
    /// </summary>
    /// <param name="userId">user id</param>
    /// <param name="localSecurityUpdateRequest">local security information</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>operation result object</returns>
    public Task<WebOperationResult> SetLocalSecurityAsync(
        UserId userId,
        LocalSecurityUpdateRequest localSecurityUpdateRequest,
        CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}/localSecurity", string.Empty);
        return _httpClientInternal.PatchAsync(uri, localSecurityUpdateRequest, cancellationToken);
    }

    /// <summary>
    /// Deletes existing user
    /// </summary>
    /// <param name="userId">user id</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>operation result object</returns>
    public Task<WebOperationResult> DeleteAsync(UserId userId, CancellationToken cancellationToken)
    {
        var uri = GetUri($"{userId}", string.Empty);
        return _httpClientInternal.DeleteAsync(uri, cancellationToken);
    }

    /// <summary>
    /// Executes MS AD Check For Existence
    /// </summary>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>operation result object</returns>
    public Task<WebOperationResult> CheckForExistenceAsync(CancellationToken cancellationToken)
    {
        // Takes no arguments and sends no body; only the operation status comes back.
        var uri = GetUri("CheckForExistence", string.Empty);
        return _httpClientInternal.PostOperationAsync(uri, cancellationToken);
    }

    /// <summary>
    /// Moves user to a certain group
    /// </summary>
    /// <param name="userId">user id</param>
    /// <param name="groupId">group id. Then set to zero move user to top level</param>
    /// <param name="cancellationToken">asynchronous operation cancellation token</param>
    /// <returns>operation result object</returns>
    public Task<WebOperationResult> MoveUserToGroupAsync(UserId userId, UserGroupId? groupId, CancellationToken cancellationToken)
    {
        // A null groupId still produces "groupId=" with an empty value, because string
        // interpolation renders null as empty; the parameter is always sent.
        var uri = GetUri($"{userId}/group", $"groupId={groupId}");
        // This PATCH carries no body: the target group travels only in the query string.
        return _httpClientInternal.PatchAsync(uri, cancellationToken);
    }

    #region DTO

    /// <summary>
    /// A tree item whose kind is fixed to "User", so a returned user can be handled like any other
    /// tree entry.
    /// </summary>
    public record User(
        Guid Id,
        string Name,
        string? ProfileName,
        bool? UseAuthServer) : UsersTreeItem("User", Id, Name, ProfileName, UseAuthServer);

    /// <summary>
    /// The group id may be null to create the user without a group.
    /// </summary>
    public record AddUserRequest(
        string UserName,
        string Password,
        UserGroupId? GroupId,
        string? ProfileName);

    public record UpdateUserRequest(
        string UserName,
        string Password,
        string? ProfileName,
        bool? UseAuthServer);


    /// <summary>
    /// The auth-server flag is always passed as null for filtered results.
    /// </summary>
    public record FilteredUser(
        Guid Id,
        string Name,
        string? ProfileName
    ) : FilteredUsersTreeItem("User", Id, Name, ProfileName, null);

    /// <summary>
    /// Id and name are nullable, so an entry may describe a connection without a known user.
    /// </summary>
    public record ConnectedUser(
        UserId? Id,
        string? UserName,
        IReadOnlyList<VideoServerDescription> VideoServers,
        IReadOnlyList<AnalyticsServerDescription> AnalyticsServers,
        IReadOnlyList<NvrServerDescription> NvrServers);

    public record UserLocalSecurity(
        UserId Id,
        UserName UserName,
        LocalSecurity LocalSecurity);

    public record UserDescription(
        UserId UserId,
        UserName UserName);
    #endregion
}
