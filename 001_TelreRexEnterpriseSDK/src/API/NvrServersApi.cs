using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API
{
  /// <summary>
  ///   Provides interactions for the management of NVR servers' configured connections.
  /// </summary>
  public class NvrServersApi : BaseApi
  {
    /// <summary>
    /// The "NvrServers" segment passed to the base is the root that every endpoint in this class is
    /// built on; renaming it moves all of them at once.
    /// </summary>
    internal NvrServersApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "NvrServers") { }

    #region List of failed requests
    /// <summary>
    ///   Gets the list of failed requests from DNAT-NVR server.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///   The <see cref="WebRequiredResult{IReadOnlyList{RequestsListEntry}}" />.
    /// </returns>
    /// <exception cref="OperationCanceledException">The task was cancelled.</exception>
    public Task<WebRequiredResult<IReadOnlyList<RequestsListEntry>>> GetRequestsListAsync(CancellationToken cancellationToken)
    {
      // The "new" sub-path holds the failed requests; the clear method below points at the same
      // address, so the two must change together or clearing would hit a different list than the
      // one read.
      var endpoint = GetUri("new");
      return _httpClientInternal.GetRequiredAsync<IReadOnlyList<RequestsListEntry>>(endpoint, cancellationToken);
    }

    /// <summary>
    ///   Clears the list of failed requests from DNAT-NVR server.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///   The <see cref="WebOperationResult" />.
    /// </returns>
    /// <exception cref="OperationCanceledException">The task was cancelled.</exception>
    public Task<WebOperationResult> ClearRequestsListAsync(CancellationToken cancellationToken)
    {
      // Same address as the getter; only the HTTP verb tells reading the list apart from clearing
      // it.
      var endpoint = GetUri("new");
      return _httpClientInternal.DeleteAsync(endpoint, cancellationToken);
    }
    #endregion

    #region List of configured NVR servers
    /// <summary>
    ///   Get a list of configured NVR servers.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///   The <see cref="WebRequiredResult{IReadOnlyList{ServersListEntry}}" />.
    /// </returns>
    /// <exception cref="OperationCanceledException">The task was cancelled.</exception>
    public Task<WebRequiredResult<IReadOnlyList<ServersListEntry>>> GetConfiguredAsync(CancellationToken cancellationToken)
    {
      // With no sub-path this reads the "NvrServers" root itself, so the list shares its base
      // address with the per-server paths.
      var endpoint = GetUri();
      // A required result is expected here, so an empty server list should come back as an empty
      // collection rather than a missing payload.
      return _httpClientInternal.GetRequiredAsync<IReadOnlyList<ServersListEntry>>(endpoint, cancellationToken);
    }

    /// <summary>
    ///   Creates a new connection toward the specified DNAT-NVR server.
    /// </summary>
    /// <param name="serverId">The target DNAT-NVR server's identity.</param>
    /// <param name="changePassword">The parameters of the requested connection.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///   The <see cref="WebOperationResult" />.
    /// </returns>
    /// <exception cref="OperationCanceledException">The task was cancelled.</exception>
    public Task<WebOperationResult> SetConfiguredAsync(NvrServerId serverId, ChangePasswordRequest changePassword, CancellationToken cancellationToken)
    {
      // Creating a connection posts to the server's own path, while a password change patches
      // "{serverId}/password"; the same request type feeds both, so its shape must suit both
      // endpoints.
      var endpoint = GetUri($"{serverId}");
      return _httpClientInternal.PostOperationAsync(endpoint, changePassword, cancellationToken);
    }

    /// <summary>
    ///   Change the operator's login password of the connected DNAT-NVR server.
    /// </summary>
    /// <param name="serverId">The target DNAT-NVR server's identity.</param>
    /// <param name="changePassword">The parameters of the requested connection.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///   The <see cref="WebOperationResult" />.
    /// </returns>
    /// <exception cref="OperationCanceledException">The task was cancelled.</exception>
    public Task<WebOperationResult> UpdatePasswordAsync(NvrServerId serverId, ChangePasswordRequest changePassword, CancellationToken cancellationToken)
    {
      // PATCH changes only the password of a connection that already exists; creating one goes
      // through the POST above.
      var endpoint = GetUri($"{serverId}/password");
      return _httpClientInternal.PatchAsync(endpoint, changePassword, cancellationToken);
    }

    /// <summary>
    ///   Removes an existing connection toward the specified DNAT-NVR server.
    /// </summary>
    /// <param name="serverId">The target DNAT-NVR server's identity.</param>
    /// <param name="updateUsers">Whether to update NVR user accounts as a result to this change.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///   The <see cref="WebOperationResult" />.
    /// </returns>
    /// <exception cref="OperationCanceledException">The task was cancelled.</exception>
    public Task<WebOperationResult> RemoveConfiguredAsync(NvrServerId serverId, bool updateUsers, CancellationToken cancellationToken)
    {
      // The flag always travels as a query parameter, never in a body, so the removal stays a
      // body-less DELETE; it is written as "True" or "False" by the default bool formatting.
      var endpoint = GetUri($"{serverId}", $"updateUsers={updateUsers}");
      return _httpClientInternal.DeleteAsync(endpoint, cancellationToken);
    }
    #endregion

    #region Record types: value types
    /// <summary>
    ///   The entry of list of requests.
    /// </summary>
    public record RequestsListEntry(DateTime TimeStamp, NvrServerId Id, string Title);

    /// <summary>
    ///   The entry of list of servers.
    /// </summary>
    /// <param name="Id">The server's identity.</param>
    /// <param name="Title">The server's display title.</param>
    /// <param name="IsConnected">Is the connection actively connected to the server?.</param>
    /// <param name="LastError">The last error message incl. event timestamp.</param>
    public record ServersListEntry(NvrServerId Id, string Title, bool IsConnected, string LastError)
      : Core.ServersListEntry<NvrServerId>(Id, Title, IsConnected, LastError);
    #endregion
  }

  /// <summary>
  ///   Provides interactions for the Audit API of server-specific permission security.
  /// </summary>
  public class NvrServersPermissionAuditApi : BaseApi
  {
    /// <summary>
    /// The audit endpoints live under their own "NvrServersPermissionAudit" root, apart from the
    /// connection endpoints.
    /// </summary>
    internal NvrServersPermissionAuditApi(HttpClientInternal httpClientInternal, Uri address) : base(httpClientInternal, address, "NvrServersPermissionAudit") { }

    #region Returns details of all servers' permissions for all users
    /// <summary>
    ///   Returns all audit items of all servers' permissions.
    /// </summary>
    /// <param name="userId">The target system user's identity filter or <see cref="UserId.Empty"/>.</param>
    /// <param name="serverId">The target NVR server's identity filter or <see cref="NvrServerId.Empty"/>.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>
    ///   An instance of <see cref="WebRequiredResult{T}" />, where the payload contains
    ///     list of audit items.
    /// </returns>
    public Task<WebRequiredResult<IReadOnlyList<Models.PermissionsApi.PermissionAuditItem<NvrServerPermissions>>>> GetAllAsync
      (UserId userId, NvrServerId serverId, CancellationToken cancellationToken)
    {
      // Both filters always go into the query string, even when they are Empty; the server has to
      // treat an Empty identity as "no filter", since this method never drops the parameter.
      var endpoint = GetUri("", $"userId={userId}&serverId={serverId}");
      return _httpClientInternal.GetRequiredAsync<IReadOnlyList<Models.PermissionsApi.PermissionAuditItem<NvrServerPermissions>>>(endpoint, cancellationToken);
    }
    #endregion
  }
}
