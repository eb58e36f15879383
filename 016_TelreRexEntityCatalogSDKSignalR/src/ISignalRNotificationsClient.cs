/*
 * Declares the contract of a client that turns entity catalog hub messages into typed .NET events:
 * one notification event per entity kind and change, plus connection lifecycle events, with start
 * and stop control over a single hub connection. Subscribers attach to the events and then call
 * StartAsync. StopAsync ends the connection but keeps the client usable for a later start, while
 * disposal releases it.
 */
using Microsoft.AspNetCore.SignalR.Client;

using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.SignalR;

/// <summary>
/// Typed EntityCatalog SignalR notification client.
/// </summary>
public interface ISignalRNotificationsClient : IAsyncDisposable, IDisposable
{
    /// <summary>
    /// Each notification event carries an EntityCatalogChangeNotification, and the implementation
    /// pairs it with the same-named hub method in SignalRNotificationMethods.
    /// </summary>
    event SignalRNotificationHandler? PersonCreated;
    event SignalRNotificationHandler? PersonUpdated;
    event SignalRNotificationHandler? PersonDeleted;
    event SignalRNotificationHandler? AutoCreated;
    event SignalRNotificationHandler? AutoUpdated;
    event SignalRNotificationHandler? AutoDeleted;
    event SignalRNotificationHandler? GroupCreated;
    event SignalRNotificationHandler? GroupUpdated;
    event SignalRNotificationHandler? GroupDeleted;
    event SignalRNotificationHandler? AutoModelCreated;
    event SignalRNotificationHandler? AutoModelUpdated;
    event SignalRNotificationHandler? AutoModelDeleted;
    event SignalRNotificationHandler? AutoColorCreated;
    event SignalRNotificationHandler? AutoColorUpdated;
    event SignalRNotificationHandler? AutoColorDeleted;
    event SignalRNotificationHandler? PositionCreated;
    event SignalRNotificationHandler? PositionUpdated;
    event SignalRNotificationHandler? PositionDeleted;
    event SignalRNotificationHandler? DivisionCreated;
    event SignalRNotificationHandler? DivisionUpdated;
    event SignalRNotificationHandler? DivisionDeleted;
    event SignalRNotificationHandler? EntityMetadataUpserted;
    event SignalRNotificationHandler? EntityMetadataDeleted;

    /// <summary>
    /// Lifecycle events receive the closing or reconnect error, which may be null, or the new
    /// connection id after a reconnect.
    /// </summary>
    event Func<Exception?, Task>? Reconnecting;
    event Func<string?, Task>? Reconnected;
    event Func<Exception?, Task>? Closed;

    /// <summary>
    /// Gets the current SignalR connection state.
    /// </summary>
    HubConnectionState State { get; }

    /// <summary>
    /// Gets the current SignalR connection id, if connected.
    /// </summary>
    string? ConnectionId { get; }

    /// <summary>
    /// Starts the SignalR connection.
    /// </summary>
    Task StartAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Stops the SignalR connection without disposing the client.
    /// </summary>
    Task StopAsync(CancellationToken cancellationToken = default);
}

/// <summary>
/// Handlers return a Task and receive the raising client as well as the notification, so one
/// handler can serve several clients.
/// </summary>
public delegate Task SignalRNotificationHandler(
    ISignalRNotificationsClient client,
    EntityCatalogChangeNotification notification);
