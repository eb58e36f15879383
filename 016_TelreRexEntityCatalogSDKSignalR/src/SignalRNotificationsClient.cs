/*
 * Implements the notification client on top of one HubConnection, either built from options or
 * supplied by the caller. The constructor registers one hub handler per method name; when a
 * message arrives, each handler reads the matching event field and awaits every subscriber in
 * turn. The connection's Reconnecting, Reconnected and Closed events are forwarded the same way.
 * State, ConnectionId, start, stop and dispose pass straight through to the connection.
 * CreateConnection validates the options, derives the hub URI, wires token and JSON settings, and
 * then applies the optional reconnect and timing settings.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

using TelreRex.EntityCatalog.SDK.Models;

namespace TelreRex.EntityCatalog.SDK.SignalR;

/// <summary>
/// Typed SignalR notification client that tracks stable persisted entity change events.
/// </summary>
public sealed class SignalRNotificationsClient : ISignalRNotificationsClient
{
    /// <summary>
    /// Owned by this client: both Dispose methods dispose it, including a connection that the
    /// caller passed in.
    /// </summary>
    private readonly HubConnection _connection;

    /// <summary>
    /// Initializes a client and opens a connection lazily on <see cref="StartAsync"/>.
    /// </summary>
    public SignalRNotificationsClient(SignalRNotificationsClientOptions options)
        : this(CreateConnection(options))
    {
    }

    /// <summary>
    /// Initializes a client around an existing connection.
    /// </summary>
    public SignalRNotificationsClient(HubConnection connection)
    {
        _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        RegisterNotificationHandlers();
        // Lifecycle forwarding uses the generic InvokeAsync, and each lambda reads the event field
        // at call time, so subscribers added after construction are still reached.
        _connection.Reconnecting += exception => InvokeAsync(Reconnecting, exception);
        _connection.Reconnected += connectionId => InvokeAsync(Reconnected, connectionId);
        _connection.Closed += exception => InvokeAsync(Closed, exception);
    }

    public event SignalRNotificationHandler? PersonCreated;
    public event SignalRNotificationHandler? PersonUpdated;
    public event SignalRNotificationHandler? PersonDeleted;
    public event SignalRNotificationHandler? AutoCreated;
    public event SignalRNotificationHandler? AutoUpdated;
    public event SignalRNotificationHandler? AutoDeleted;
    public event SignalRNotificationHandler? GroupCreated;
    public event SignalRNotificationHandler? GroupUpdated;
    public event SignalRNotificationHandler? GroupDeleted;
    public event SignalRNotificationHandler? AutoModelCreated;
    public event SignalRNotificationHandler? AutoModelUpdated;
    public event SignalRNotificationHandler? AutoModelDeleted;
    public event SignalRNotificationHandler? AutoColorCreated;
    public event SignalRNotificationHandler? AutoColorUpdated;
    public event SignalRNotificationHandler? AutoColorDeleted;
    public event SignalRNotificationHandler? PositionCreated;
    public event SignalRNotificationHandler? PositionUpdated;
    public event SignalRNotificationHandler? PositionDeleted;
    public event SignalRNotificationHandler? DivisionCreated;
    public event SignalRNotificationHandler? DivisionUpdated;
    public event SignalRNotificationHandler? DivisionDeleted;
    public event SignalRNotificationHandler? EntityMetadataUpserted;
    public event SignalRNotificationHandler? EntityMetadataDeleted;

    public event Func<Exception?, Task>? Reconnecting;
    public event Func<string?, Task>? Reconnected;
    public event Func<Exception?, Task>? Closed;

    /// <summary>
    /// Gets the current SignalR connection state.
    /// </summary>
    public HubConnectionState State => _connection.State;

    /// <summary>
    /// Gets the current SignalR connection id, if connected.
    /// </summary>
    public string? ConnectionId => _connection.ConnectionId;

    /// <summary>
    /// Starts the SignalR connection.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken = default) =>
        _connection.StartAsync(cancellationToken);

    /// <summary>
    /// Stops the SignalR connection without disposing the client.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken = default) =>
        _connection.StopAsync(cancellationToken);

    /// <summary>
    /// Disposes the underlying SignalR connection.
    /// </summary>
    public void Dispose() => _connection.DisposeAsync().AsTask().GetAwaiter().GetResult();

    /// <summary>
    /// Asynchronously disposes the underlying SignalR connection.
    /// </summary>
    public ValueTask DisposeAsync() => _connection.DisposeAsync();

    /// <summary>
    /// Each registration binds a hub method name to the event of the same name. The lambda reads
    /// the event field only when a message arrives, so subscribing later still works, and a method
    /// with no subscribers is accepted and dropped. Adding a notification kind needs a constant, an
    /// interface event, a class event and a line here.
    /// </summary>
    private void RegisterNotificationHandlers()
    {
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.PersonCreated,
            notification => InvokeAsync(PersonCreated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.PersonUpdated,
            notification => InvokeAsync(PersonUpdated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.PersonDeleted,
            notification => InvokeAsync(PersonDeleted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoCreated,
            notification => InvokeAsync(AutoCreated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoUpdated,
            notification => InvokeAsync(AutoUpdated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoDeleted,
            notification => InvokeAsync(AutoDeleted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.GroupCreated,
            notification => InvokeAsync(GroupCreated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.GroupUpdated,
            notification => InvokeAsync(GroupUpdated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.GroupDeleted,
            notification => InvokeAsync(GroupDeleted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoModelCreated,
            notification => InvokeAsync(AutoModelCreated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoModelUpdated,
            notification => InvokeAsync(AutoModelUpdated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoModelDeleted,
            notification => InvokeAsync(AutoModelDeleted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoColorCreated,
            notification => InvokeAsync(AutoColorCreated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoColorUpdated,
            notification => InvokeAsync(AutoColorUpdated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.AutoColorDeleted,
            notification => InvokeAsync(AutoColorDeleted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.PositionCreated,
            notification => InvokeAsync(PositionCreated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.PositionUpdated,
            notification => InvokeAsync(PositionUpdated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.PositionDeleted,
            notification => InvokeAsync(PositionDeleted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.DivisionCreated,
            notification => InvokeAsync(DivisionCreated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.DivisionUpdated,
            notification => InvokeAsync(DivisionUpdated, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.DivisionDeleted,
            notification => InvokeAsync(DivisionDeleted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.EntityMetadataUpserted,
            notification => InvokeAsync(EntityMetadataUpserted, notification));
        _connection.On<EntityCatalogChangeNotification>(SignalRNotificationMethods.EntityMetadataDeleted,
            notification => InvokeAsync(EntityMetadataDeleted, notification));
    }

    /// <summary>
    /// Raises one notification event by awaiting its subscribers one after another in subscription
    /// order, passing this client as the sender.
    /// </summary>
    private async Task InvokeAsync(
        SignalRNotificationHandler? eventHandler,
        EntityCatalogChangeNotification notification)
    {
        // With no subscribers, the message is dropped and a completed task is returned.
        if (eventHandler is null)
        {
            return;
        }

        // Walking the invocation list matters here. Calling the multicast delegate directly would
        // run every handler but return only the last Task, leaving earlier ones unawaited and
        // their exceptions unobserved.
        foreach (SignalRNotificationHandler handler in eventHandler.GetInvocationList().Cast<SignalRNotificationHandler>())
        {
            // If a handler throws, later handlers in the list are skipped and the exception
            // propagates to the connection that invoked the hub handler.
            await handler(this, notification).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Uses the same sequential pattern for the lifecycle events, which use plain Func delegates
    /// and therefore pass no sender argument.
    /// </summary>
    private static async Task InvokeAsync<TArg>(Func<TArg, Task>? eventHandler, TArg arg)
    {
        if (eventHandler is null)
        {
            return;
        }

        foreach (Func<TArg, Task> handler in eventHandler.GetInvocationList().Cast<Func<TArg, Task>>())
        {
            await handler(arg).ConfigureAwait(false);
        }
    }

    private static HubConnection CreateConnection(SignalRNotificationsClientOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        // Validation runs before anything is built. A missing or relative base address, a blank
        // version, or a non-positive timeout or keep-alive fails here with an argument exception,
        // and BuildHubUri validates again.
        options.Validate();

        // The hub URI keeps the base scheme, host and port and appends api, the trimmed version
        // and notifications/hub to the base path, dropping any query or fragment. For example, a
        // base path of /catalog/ with version " v1/ " becomes /catalog/api/v1/notifications/hub.
        var builder = new HubConnectionBuilder()
            .WithUrl(options.BuildHubUri(), httpOptions =>
            {
                // A null provider leaves requests without a bearer token. The custom callback runs
                // afterwards, so it can override the token provider or any other HTTP setting.
                httpOptions.AccessTokenProvider = options.AccessTokenProvider;
                options.ConfigureHttpConnection?.Invoke(httpOptions);
            })
            .AddJsonProtocol(protocolOptions =>
            {
                // Payloads use a new JsonSerializerOptions copied from the shared EntityCatalog
                // settings, so the hub protocol does not hold the shared instance itself.
                protocolOptions.PayloadSerializerOptions = new(EntityCatalogJson.Options);
            });

        // Without this call the connection does not retry after a drop: Reconnecting and
        // Reconnected never fire, and a lost connection goes straight to Closed.
        if (options.AutomaticReconnect)
        {
            builder.WithAutomaticReconnect();
        }

        HubConnection connection = builder.Build();
        // Null timing options leave the connection's own defaults untouched, and any set values
        // are already known to be positive from Validate.
        if (options.ServerTimeout is { } serverTimeout)
        {
            connection.ServerTimeout = serverTimeout;
        }

        if (options.KeepAliveInterval is { } keepAliveInterval)
        {
            connection.KeepAliveInterval = keepAliveInterval;
        }

        // The connection is returned unstarted, and nothing connects until StartAsync.
        return connection;
    }
}
