/*
 * Declares a contract that exposes four asynchronous notification streams, for analytics, video
 * channels, video channel pool status and module status, each running until its cancellation token
 * fires.
 */
using TelreRex.Enterprise.Domain.Shared;
using System.Collections.Generic;
using System.Threading;

namespace LicenseServer.Domain;

public interface INotificationsHub
{
    IAsyncEnumerable<AnalyticsNotificationDTO> StreamAnalyticsNotifications(CancellationToken cancellationToken);
    IAsyncEnumerable<VideoChannelsNotification> StreamVideoChannelsNotifications(CancellationToken cancellationToken);
    /// <summary>
    /// The pool status stream yields ModuleLicensesStatus items rather than a pool-specific
    /// notification type.
    /// </summary>
    IAsyncEnumerable<ModuleLicensesStatus> StreamVideoChannelsPoolStatusNotifications(CancellationToken cancellationToken);
    IAsyncEnumerable<PlatformModulePoolStatusChangedNotificationDTO> StreamModulesStatusNotifications(CancellationToken cancellationToken);
}
