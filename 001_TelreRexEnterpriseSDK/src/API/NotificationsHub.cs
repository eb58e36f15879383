/*
 * Wraps a SignalR client connection to the notifications hub and turns the server's named push
 * messages into typed .NET events. A caller creates an instance through
 * CreateWithJWTAuthenticationAsync. That method builds the connection, registers every message
 * handler in the constructor and only then starts the connection, so no message arrives before its
 * handler exists. Connection lifecycle callbacks are passed on with the caller's original Uri so
 * that one handler can serve several hubs. The server-to-client streams are invoked by method
 * name. DisposeAsync stops the connection, removes the handlers and unsubscribes, in that order.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Models;

namespace TelreRex.Enterprise.SDK.API;

public static class HubConstants
{
    public const string HubsRootPath = "/hub";

    /// <summary>
    /// This is a single shared instance, so its jittered delays are drawn once and are the same for
    /// every connection that uses it, for the whole life of the process.
    /// </summary>
    public static IRetryPolicy RetryPolicy { get; } = new EndlessRetryPolicy();
}

/// <summary>
/// Never returns null, so a reconnecting SignalR client that uses this policy keeps retrying until
/// it succeeds or is stopped.
/// </summary>
internal sealed class EndlessRetryPolicy : IRetryPolicy
{
    /// <inheritdoc />
    public TimeSpan? NextRetryDelay(RetryContext retryContext)
    {
        // After the table runs out, the last delay repeats forever. For example,
        // PreviousRetryCount 0 gives zero, 1 gives 2–4 s, 2 gives 10–14 s, and 3, 7 or any higher
        // count gives the same 30–38 s value.
        if (retryContext.PreviousRetryCount >= _retryDelays.Length)
        {
            return _retryDelays[^1];
        }

        return _retryDelays[retryContext.PreviousRetryCount];
    }

    /// <summary>
    /// Random jitter is added when the instance is constructed, not on each call. The offsets stay
    /// within 0–2 s, 0–4 s and 0–8 s above the 2, 10 and 30 second bases.
    /// </summary>
    private readonly TimeSpan?[] _retryDelays =
    [
        TimeSpan.Zero,
        TimeSpan.FromSeconds(2) + TimeSpan.FromSeconds(Random.Shared.NextDouble() * 2),
        TimeSpan.FromSeconds(10) + TimeSpan.FromSeconds(Random.Shared.NextDouble() * 4),
        TimeSpan.FromSeconds(30) + TimeSpan.FromSeconds(Random.Shared.NextDouble() * 8)
    ];
}

public class NotificationsHub: IAsyncDisposable
{
    /// <summary>
    /// Replaces the whole path of the Uri passed to the factory. The hub is always reached at this
    /// fixed path, whatever path the caller supplies.
    /// </summary>
    public const string UriPath = "/hub/Notifications";

    /// <summary>
    /// Each event below is raised from a SignalR handler registered in the constructor. The handler
    /// runs on the connection's receive path, so slow subscribers delay the delivery of later
    /// messages.
    /// </summary>
    public event Action<IReadOnlyList<VideoServersApi.LicensedServersListEntry>>? VideoServersChanged;
    public event Action<IReadOnlyList<AnalyticsServersApi.ServersListEntry>>? AnalyticsServersChanged;
    public event Action<IReadOnlyList<NvrServersApi.ServersListEntry>>? NvrServersChanged;
    public event Action<IReadOnlyList<VideoServersApi.RequestsListEntry>>? VideoServersRequestsChanged;
    public event Action<IReadOnlyList<NvrServersApi.RequestsListEntry>>? NvrServersRequestsChanged;
    public event Action<ServerPermissionsChangedEventArgs>? VideoServerPermissionsChanged;
    public event Action<AnalyticsServerPermissionsChangedEventArgs>? AnalyticsServerPermissionsChanged;
    public event Action<NvrServerPermissionsChangedEventArgs>? NvrServerPermissionsChanged;
    public event Action<UserIdentity>? UserRemoved;
    public event Action<VideoServerId>? VideoServerRemoved;
    public event Action<AnalyticsServerId>? AnalyticsServerRemoved;
    public event Action<NvrServerId>? NvrServerRemoved;
    public event Action<RoleIdentity>? RoleRelationsChanged;
    public event Action<RoleIdentity>? RolePropertiesChanged;
    public event Action<RolesApi.RoleLocalSecurity>? RoleLocalSecurityChanged;
    public event Action<UsersApi.UserLocalSecurity>? UserLocalSecurityChanged;
    public event Action<UsersApi.UserLocalSecurity>? UserComposedLocalSecurityChanged;
    public event Action<RoleIdentity>? RoleRemovedEvent;
    public event Action<UserIdentity>? UserPropertiesChanged;
    public event Action<IReadOnlyList<UsersApi.ConnectedUser>>? OnlineUsersChanged;
    public event Action<StatusApi.LicenseInfo>? LicenseInfo;

    /// <summary>
    /// These three are async and get the hub's Uri, so one handler can tell connections apart.
    /// Reconnecting and Reconnected fire only if configure turned on automatic reconnect.
    /// </summary>
    public event Func<Exception?, Uri, Task>? Closed;
    public event Func<string?, Uri, Task>? Reconnected;
    public event Func<Exception?, Uri, Task>? Reconnecting;

    /// <summary>
    /// Private, so instances come only from the static factory, which calls this before StartAsync.
    /// </summary>
    private NotificationsHub(HubConnection hub, Uri uri, Action<string> onError)
    {
        _hub = hub;
        _hub.Closed += OnClosed;
        _hub.Reconnecting += OnReconnecting;
        _hub.Reconnected += OnReconnected;

        _uri = uri;

        // Each On call returns a registration that is kept here so DisposeAsync can remove it. The
        // string is the server method name and must match it exactly. The null-conditional invoke
        // makes a message with no subscriber a no-op. "Error" goes straight to the onError
        // callback and not to an event.
        _handlers =
        [
            _hub.On<string>("Error", onError),
            _hub.On<IReadOnlyList<VideoServersApi.LicensedServersListEntry>>("servers", servers =>
                VideoServersChanged?.Invoke(servers)),
            _hub.On<IReadOnlyList<AnalyticsServersApi.ServersListEntry>>("analytics_servers", servers =>
                AnalyticsServersChanged?.Invoke(servers)),
            _hub.On<IReadOnlyList<NvrServersApi.ServersListEntry>>("nvr_servers", servers =>
                NvrServersChanged?.Invoke(servers)),
            _hub.On<IReadOnlyList<VideoServersApi.RequestsListEntry>>("requests", requests =>
                VideoServersRequestsChanged?.Invoke(requests)),
            _hub.On<IReadOnlyList<NvrServersApi.RequestsListEntry>>("nvr_requests", requests =>
                NvrServersRequestsChanged?.Invoke(requests)),
            _hub.On<ServerPermissionsChangedEventArgs>("permissions", args =>
                VideoServerPermissionsChanged?.Invoke(args)),
            _hub.On<AnalyticsServerPermissionsChangedEventArgs>("analytics_permissions", args =>
                AnalyticsServerPermissionsChanged?.Invoke(args)),
            _hub.On<NvrServerPermissionsChangedEventArgs>("nvr_permissions", args =>
                NvrServerPermissionsChanged?.Invoke(args)),
            _hub.On<UserIdentity>("user_removed", user => UserRemoved?.Invoke(user)),
            _hub.On<VideoServerId>("video_server_removed", serverId => VideoServerRemoved?.Invoke(serverId)),
            _hub.On<AnalyticsServerId>("analytics_server_removed",
                serverId => AnalyticsServerRemoved?.Invoke(serverId)),
            _hub.On<NvrServerId>("nvr_server_removed", serverId => NvrServerRemoved?.Invoke(serverId)),
            _hub.On<RoleIdentity>("role_relations_changed", role => RoleRelationsChanged?.Invoke(role)),
            _hub.On<RoleIdentity>("role_properties_changed", role => RolePropertiesChanged?.Invoke(role)),
            _hub.On<RolesApi.RoleLocalSecurity>("role_local_security_changed",
                role => RoleLocalSecurityChanged?.Invoke(role)),
            _hub.On<UsersApi.UserLocalSecurity>("user_local_security_changed",
                args => UserLocalSecurityChanged?.Invoke(args)),
            _hub.On<UsersApi.UserLocalSecurity>("user_composed_local_security_changed",
                args => UserComposedLocalSecurityChanged?.Invoke(args)),
            _hub.On<RoleIdentity>("role_removed", role => RoleRemovedEvent?.Invoke(role)),
            _hub.On<UserIdentity>("user_properties_changed", user => UserPropertiesChanged?.Invoke(user)),
            _hub.On<IReadOnlyList<UsersApi.ConnectedUser>>("online_users_changed",
                users => OnlineUsersChanged?.Invoke(users)),
            _hub.On<StatusApi.LicenseInfo>("license_info", info => LicenseInfo?.Invoke(info)),
        ];
    }

    private Task OnReconnected(string? connectionId)
    {
        // With no subscriber, a completed task is returned so the SignalR callback never awaits
        // null.
        return Reconnected?.Invoke(connectionId, _uri) ?? Task.CompletedTask;
    }

    private Task OnReconnecting(Exception? error)
    {
        return Reconnecting?.Invoke(error, _uri) ?? Task.CompletedTask;
    }

    private Task OnClosed(Exception? error)
    {
        return Closed?.Invoke(error, _uri) ?? Task.CompletedTask;
    }

    public async ValueTask DisposeAsync()
    {
        // Only the first caller gets past this check. Repeated or concurrent calls return at once
        // without stopping or disposing the connection twice.
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            return;
        }

        // The connection is stopped before the handlers are removed, so no message arrives while
        // registrations are being torn down.
        await _hub.StopAsync();
        _handlers.ForEach(h => h.Dispose());
        _handlers.Clear();
        // Unsubscribed after StopAsync, so the Closed event raised by stopping still reaches
        // subscribers.
        _hub.Closed -= OnClosed;
        _hub.Reconnecting -= OnReconnecting;
        _hub.Reconnected -= OnReconnected;
        await _hub.DisposeAsync();
    }

    public static Task<NotificationsHub> CreateWithJWTAuthenticationAsync(Uri uri, 
        Func<Task<string?>> accessTokenProvider, 
        Func<IHubConnectionBuilder, IHubConnectionBuilder> configure, 
        Action<string> onError,
        CancellationToken cancellationToken)
    {
        // The token provider runs whenever the connection needs a token, including on reconnect,
        // so it should return a current token each time.
        return CreateInternalAsync(uri, options =>
        {
            options.AccessTokenProvider = accessTokenProvider;
        }, configure, onError, cancellationToken);
    }

    private static async Task<NotificationsHub> CreateInternalAsync(Uri uri,
        Action<Microsoft.AspNetCore.Http.Connections.Client.HttpConnectionOptions> configureHttp, 
        Func<IHubConnectionBuilder, IHubConnectionBuilder> configure, 
        Action<string> onError,
        CancellationToken cancellationToken)
    {
        var normalizedBuilder = new UriBuilder(uri){Path = UriPath};

        IHubConnectionBuilder builder = new HubConnectionBuilder()
            .WithUrl(normalizedBuilder.Uri, configureHttp)
            .AddJsonProtocol(options =>
            {
                // Enums in payloads are read and written as their names instead of numbers.
                options.PayloadSerializerOptions.Converters.Add(new JsonStringEnumConverter());
            });

        // The returned builder replaces the current one, so configure must return the builder it
        // was given, or one built from it.
        builder = configure(builder);
       
        var hub = builder.Build();
        // Created before StartAsync so all handlers are registered before the first message can
        // arrive.
        var self = new NotificationsHub(hub, uri, onError);
        // If start fails or is cancelled, the exception propagates and no NotificationsHub is
        // returned.
        await hub.StartAsync(cancellationToken);
        return self;
    }

    public IAsyncEnumerable<ServerPermissionsChangedEventArgs> StreamVideoServersPermissionsChanges(UserId userId, 
        CancellationToken cancellationToken = default)
    {
        // nameof makes the server method name equal to this C# method name, so renaming the method
        // changes which hub method is called. The userId is the only argument, and cancelling the
        // token ends the stream.
        return _hub.StreamAsync<ServerPermissionsChangedEventArgs>(nameof(StreamVideoServersPermissionsChanges),
            userId, cancellationToken);
    }

    public IAsyncEnumerable<AnalyticsServerPermissionsChangedEventArgs> StreamAnalyticsServersPermissionsChanges(
        UserId userId,
        CancellationToken cancellationToken = default)
    {
        return _hub.StreamAsync<AnalyticsServerPermissionsChangedEventArgs>(nameof(StreamAnalyticsServersPermissionsChanges),
            userId, cancellationToken);
    }

    public IAsyncEnumerable<NvrServerPermissionsChangedEventArgs> StreamNvrServersPermissionsChanges(
            UserId userId,
            CancellationToken cancellationToken = default)
    {
        return _hub.StreamAsync<NvrServerPermissionsChangedEventArgs>(nameof(StreamNvrServersPermissionsChanges),
            userId, cancellationToken);
    }

    private readonly Uri _uri;
    private readonly HubConnection _hub;
    /// <summary>
    /// An int, so it can be used with Interlocked.Exchange in DisposeAsync; 0 means live and 1
    /// means disposed.
    /// </summary>
    private int _disposed;
    private readonly List<IDisposable> _handlers;
}
