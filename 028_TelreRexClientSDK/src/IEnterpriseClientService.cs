/*
 * Client session with the enterprise server. It inherits connection watching, the backup-channel
 * service and the event-handling service. It adds lookups for video and analytics servers:
 * descriptions, permission subscriptions, approval requests and discovery lists. It also exposes
 * the security model, the user description and stored client settings, and raises an event when a
 * video or analytics server is removed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using static TelreRex.Enterprise.SDK.API.UsersApi;

namespace TelreRex.Client.SDK;

public interface IEnterpriseClientService: IEnterpriseConnectionWatcher, IBackupChannelService, IEventHandlingService, IDisposable
{
    /// <summary>
    /// Both removal events pass the service itself and the id of the removed server.
    /// </summary>
    event Action<IEnterpriseClientService, VideoServerId> VideoServerRemoved;
    event Action<IEnterpriseClientService, AnalyticsServerId> AnalyticsServerRemoved;


    SecurityModel SecurityModel { get; }

    UserDescription UserDescription { get; }


    Task<VideoServerDescription> TryGetVideoServerDescriptionAsync(Marker marker, CancellationToken cancellationToken);
    Task<IServerPermissionsSubscription<VideoServerId, IServerPermissions>> TryGetVideoServerPermissionsAsync(VideoServerId inn, CancellationToken cancellationToken);
    /// <summary>
    /// Video-server approval takes a token and returns permissions. onError receives error text.
    /// </summary>
    Task<IServerPermissions> TryAcquireApproveAsync(VideoServerId inn, string token, Action<string> onError, CancellationToken cancellationToken);
    Task<IEnumerable<DiscoveredServer>> GetVideoServersListAsync(CancellationToken cancellationToken);


    /// <summary>
    /// Follows the Try pattern: it returns a bool and hands the settings bytes out through data.
    /// </summary>
    bool TryGetClientSettings(out byte[] data);


    Task<AnalyticsServerDescription> TryGetAnalyticsServerDescriptionAsync(Marker marker, CancellationToken cancellationToken);
    Task<IServerPermissionsSubscription<AnalyticsServerId, AnalyticsServerPermissions>> TryGetAnalyticsServerPermissionsAsync(AnalyticsServerId serverId, CancellationToken cancellationToken);
    Task<IEnumerable<DiscoveredServer>> GetAnalyticsServersListAsync(CancellationToken cancellationToken);
    /// <summary>
    /// Analytics-server approval takes no token and instead returns the permissions together with a
    /// token, as a nullable tuple.
    /// </summary>
    Task<(AnalyticsServerPermissions Permissions, string Token)?> TryAcquireApproveAsync(AnalyticsServerId serverId, Action<string> onError, CancellationToken cancellationToken);
}
