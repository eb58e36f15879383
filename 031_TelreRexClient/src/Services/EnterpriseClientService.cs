/*
 * Gives the client a connection to an enterprise server: lists of video and analytics servers,
 * access approvals, per-server permission updates, event-handling data and channel backup history,
 * combining HTTP calls with one server-sent-events stream. The constructor stores the starting
 * server lists and profile, then starts the SSE loop on a background task tied to a cancellation
 * source. Incoming SSE events replace or prune the cached server lists, feed per-server permission
 * subscriptions and update a local security model. Failed HTTP calls pass their errors to a
 * reporter, and most of them return null or an empty list. Dispose unhooks the handlers, cancels
 * the loop, waits for it and then disposes the HTTP wrapper.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.SDK;
using TelreRex.Enterprise.SDK.API;
using static TelreRex.Enterprise.SDK.API.AcquireApproveApi;
using static TelreRex.Enterprise.SDK.API.EventsHandlingConfigApi;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHistoryApi;
using static TelreRex.Enterprise.SDK.API.UsersApi;
using TelreRex.Enterprise.SDK.Models;
using static TelreRex.Enterprise.SDK.Models.LocalSecurityApi;

namespace TelreRex.Client.Services;

public sealed class EnterpriseClientService : IEnterpriseClientService, IBackupChannelService, IEventHandlingService
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive property matching; every SSE payload
    /// parsed in this class and its nested subscriptions uses these options.
    /// </summary>
    private static readonly JsonSerializerOptions JsonSerializerOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
    /// <summary>
    /// One SSE connection shared by the service, each permissions subscription and the local
    /// security subscription, all of which attach their own NewEvent handlers.
    /// </summary>
    private readonly TelreRex.Enterprise.SDK.ServerSentEventsClient _sseClient;
    /// <summary>
    /// The running SSE loop; Dispose awaits it before disposing the token source and the HTTP
    /// wrapper.
    /// </summary>
    private readonly Task _sseTask;
    /// <summary>
    /// Returned unchanged by TryGetClientSettings.
    /// </summary>
    private readonly byte[] _profile;
    /// <summary>
    /// Cached video servers used by marker lookups; refreshed by GetVideoServersListAsync and
    /// "servers" events, and pruned by removal events. The field is always given a new list and is
    /// never changed in place.
    /// </summary>
    private IReadOnlyList<VideoServerDescription> _videoServers;
    /// <summary>
    /// Analytics counterpart of the video server cache, kept up to date the same way.
    /// </summary>
    private IReadOnlyList<AnalyticsServerDescription> _analyticsServers;
    /// <summary>
    /// Receives each error string from ReportErrors.
    /// </summary>
    private readonly AuthenticationServiceReporter _reporter;
    private readonly AuthenticationMethod _method;
    private readonly EnterpriseServiceHttp _enterpriseServiceHttp;
    private readonly IReadOnlyList<Features> _features;
    private readonly LocalSecuritySubscription _localSecuritySubscription;
    public event Action<IEnterpriseClientService, VideoServerId> VideoServerRemoved;
    public event Action<IEnterpriseClientService, AnalyticsServerId> AnalyticsServerRemoved;
    /// <summary>
    /// Cancelled by Dispose; its token stops the SSE loop, and its cancelled state is what makes a
    /// second Dispose return early.
    /// </summary>
    private CancellationTokenSource LifeTime { get; } = new CancellationTokenSource();
    public SecurityModel SecurityModel => _localSecuritySubscription.SecurityModel;
    public UserDescription UserDescription { get; }
    /// <summary>
    /// Follows the SSE stream's state, not the state of any HTTP call.
    /// </summary>
    public bool IsConnected => _sseClient.IsConnected;

    /// <summary>
    /// Raised from OnIsConnectedChanged with this service, not the SSE client, as sender.
    /// </summary>
    public event Action<IEnterpriseConnectionWatcher, bool> IsConnectedChanged;

    internal EnterpriseClientService(
        EnterpriseServiceHttp enterpriseServiceHttp,
        IReadOnlyList<Features> features,
        byte[] profile,
        LocalSecurity securityModel,
        IReadOnlyList<VideoServerDescription> videoServers,
        IReadOnlyList<AnalyticsServerDescription> analyticsServers,
        UserDescription userDescription,
        AuthenticationServiceReporter reporter,
        AuthenticationMethod method)
    {
        _profile = profile;
        _videoServers = videoServers;
        _analyticsServers = analyticsServers;
        _reporter = reporter;
        _method = method;
        _enterpriseServiceHttp = enterpriseServiceHttp;
        _features = features;
        UserDescription = userDescription;
        // Handlers are attached before the loop starts, so this service sees the stream from its
        // first event.
        _sseClient = new TelreRex.Enterprise.SDK.ServerSentEventsClient(_enterpriseServiceHttp,
            TimeSpan.FromSeconds(8));
        _sseClient.Error += SseClientOnError;
        _sseClient.NewEvent += OnNewEvent;
        _sseClient.IsConnectedChanged += OnIsConnectedChanged;
        // The same token both cancels the Task.Run start and is handed to the loop, so one Cancel
        // stops either stage.
        _sseTask = Task.Run(() => _sseClient.RunAsync(LifeTime.Token), LifeTime.Token);
        // Seeds the security model from the given settings and the user name, and hooks its own
        // handler onto the shared SSE client.
        _localSecuritySubscription = new LocalSecuritySubscription(securityModel, userDescription.UserName.Name, _sseClient);
    }


    /// <summary>
    /// Being async void, callers cannot await it: the token source and the HTTP wrapper are
    /// disposed only after the SSE loop ends, which can be after this call returns.
    /// </summary>
    public async void Dispose()
    {
        if (LifeTime.IsCancellationRequested)
        {
            return;
        }

        // The list handler goes first, so no server-list event changes the caches once disposal
        // has begun.
        _sseClient.NewEvent -= OnNewEvent;
        _localSecuritySubscription.Dispose();
        // Cancelling ends the SSE loop that the following await waits for.
        LifeTime.Cancel();
        _sseClient.Error -= SseClientOnError;
        _sseClient.IsConnectedChanged -= OnIsConnectedChanged;
        try
        {
            // A cancellation or other exception ending the loop is swallowed, so disposal
            // continues.
            await _sseTask;
        }
        catch (Exception)
        {
            // ignored
        }

        // Runs only after the loop has finished, so the loop no longer uses this token or the HTTP
        // wrapper.
        LifeTime.Dispose();
        _enterpriseServiceHttp.Dispose();
    }

    /// <summary>
    /// Looks up the cached list by host and port with no network call; gives null when nothing
    /// matches.
    /// </summary>
    public Task<VideoServerDescription> TryGetVideoServerDescriptionAsync(Marker marker, CancellationToken cancellationToken)
    {
        var server = _videoServers.FirstOrDefault(s => s.Address.Host == marker.Host && s.Address.Port == marker.Port);
        return Task.FromResult(server);
    }
    
    /// <summary>
    /// Each call makes a new subscription attached to the SSE client; it stays attached until the
    /// caller disposes it.
    /// </summary>
    public Task<IServerPermissionsSubscription<VideoServerId, IServerPermissions>> TryGetVideoServerPermissionsAsync(VideoServerId inn, CancellationToken cancellationToken)
    {
        return Task.FromResult<IServerPermissionsSubscription<VideoServerId, IServerPermissions>>(new VideoServerPermissionsSubscription(inn, _sseClient));
    }

    /// <summary>
    /// On success returns the granted permissions. On failure onError gets only the last error, the
    /// reporter gets every error, and the result is null; for errors ["a","b"], onError sees "b"
    /// and the reporter sees "a" then "b".
    /// </summary>
    public async Task<IServerPermissions> TryAcquireApproveAsync(VideoServerId inn, string token, Action<string> onError, CancellationToken cancellationToken)
    {
        var result = await _enterpriseServiceHttp.AcquireApproveApi.AcquireApprove(new Request(inn, token), cancellationToken);
        if (result.TryGetResult(out var connectionResult,
                out IReadOnlyList<string> errors))
        {
            return connectionResult.Permissions;
        }

        // With an empty error list this is null and onError is not called.
        var lastError = errors.LastOrDefault();
        if (lastError is not null)
        {
            onError(lastError);
        }

        ReportErrors(errors);

        return null;
    }

    /// <summary>
    /// Hands out the profile even when it returns false; the result is true only for a non-null,
    /// non-empty array.
    /// </summary>
    public bool TryGetClientSettings(out byte[] data)
    {
        data = _profile;
        return data is not null && data.Length != 0;
    }

    public async Task<IEnumerable<DiscoveredServer>> GetVideoServersListAsync(CancellationToken cancellationToken)
    {
        // Replaces the cache with the server's answer; a failed request leaves it empty, so later
        // marker lookups find nothing.
        _videoServers = await GetVideoServersListInternalAsync(cancellationToken);

        // Select captures the list assigned above, so later cache replacements don't change what
        // the caller enumerates. Marker and UniqueMarker are both built from host and port.
        return _videoServers.Select(s => new DiscoveredServer
        {
            Uuid = s.Id.ToString(),
            Marker = Marker.ForServer("telrerex", s.Address.Host, s.Address.Port),
            Name = s.Name,
            UniqueMarker = Marker.ForServer("telrerex", s.Address.Host, s.Address.Port)
        });
    }
    
    /// <summary>
    /// Reports errors and returns an empty array on failure, never null.
    /// </summary>
    private async Task<IReadOnlyList<VideoServerDescription>> GetVideoServersListInternalAsync(CancellationToken cancellationToken)
    {
        var result = await _enterpriseServiceHttp.AvailableVideoServersApi.GetServersAsync(cancellationToken);

        if (result.TryGetResult(out var servers, out var errors))
        {
            return servers;
        }

        ReportErrors(errors);

        return Array.Empty<VideoServerDescription>();
    }

    public Task<AnalyticsServerDescription> TryGetAnalyticsServerDescriptionAsync(Marker marker, CancellationToken cancellationToken)
    {
        // Same cache lookup as for video servers, by host and port; null when nothing matches.
        var server = _analyticsServers.FirstOrDefault(s => s.Address.Host == marker.Host && s.Address.Port == marker.Port);
        return Task.FromResult(server);
    }

    /// <summary>
    /// New subscription per call, filtered to this analytics server; the caller disposes it to
    /// detach it from the SSE client.
    /// </summary>
    public Task<IServerPermissionsSubscription<AnalyticsServerId, AnalyticsServerPermissions>> TryGetAnalyticsServerPermissionsAsync(AnalyticsServerId serverId, CancellationToken cancellationToken)
    {
        return Task.FromResult<IServerPermissionsSubscription<AnalyticsServerId, AnalyticsServerPermissions>>(new AnalyticsServerPermissionsSubscription(serverId, _sseClient));
    }

    public async Task<IEnumerable<DiscoveredServer>> GetAnalyticsServersListAsync(CancellationToken cancellationToken)
    {
        // As with video servers, a failed refresh leaves the cache empty.
        _analyticsServers = await GetAnalyticsServersListInternalAsync(cancellationToken);

        // Unlike the video list, UniqueMarker is built from the server id with port 0, so it
        // depends on the id alone and not on the address.
        return _analyticsServers.Select(s => new DiscoveredServer
        {
            Uuid = s.Id.ToString(),
            Marker = Marker.ForServer("nva", s.Address.Host, s.Address.Port),
            UniqueMarker = Marker.ForServer("nvaid", s.Id.ToString(), 0),
            Name = s.Name
        });
    }

    /// <summary>
    /// Reports errors and returns an empty array on failure.
    /// </summary>
    private async Task<IReadOnlyList<AnalyticsServerDescription>> GetAnalyticsServersListInternalAsync(CancellationToken cancellationToken)
    {
        var result = await _enterpriseServiceHttp.AvailableAnalyticsServersApi.GetServersAsync(cancellationToken);

        if (result.TryGetResult(out var servers, out var errors))
        {
            return servers;
        }

        ReportErrors(errors);

        return Array.Empty<AnalyticsServerDescription>();
    }
    
    /// <summary>
    /// Success yields the server's role and access token together; failure calls onError with the
    /// last error, reports all errors and returns null.
    /// </summary>
    public async Task<(AnalyticsServerPermissions Permissions, string Token)?> TryAcquireApproveAsync(AnalyticsServerId serverId, Action<string> onError, CancellationToken cancellationToken)
    {
        var result = await _enterpriseServiceHttp.AnalyticsServerAuthenticationApi.AcquireAccessAsync(serverId, cancellationToken);

        if (result.TryGetResult(out var connectionResult, out var errors))
        {
            return (connectionResult.Role, connectionResult.Token);
        }

        var lastError = errors.LastOrDefault();
        if (lastError is not null)
        {
            onError(lastError);
        }

        ReportErrors(errors);

        return null;
    }
    
    /// <summary>
    /// Returns null without connecting unless the Events feature is enabled.
    /// </summary>
    public async Task<IEventAcceptService> TryCreateEventAcceptService(Action<string> onError, CancellationToken cancellationToken)
    {
        if (!_features.Contains(Features.Events))
        {
            return null;
        }

        var connection = await EventsHandlingHub.CreateWithJWTAuthenticationAsync(
            _enterpriseServiceHttp.Address,
            () =>
            {
                // The provider asks for the current token on each call and passes null when none
                // is held; reconnects follow HubConstants.RetryPolicy.
                string currentToken = null;
                return Task.FromResult(_enterpriseServiceHttp.TryGetCurrentToken(out currentToken) ? currentToken : null);
            }, config => config.WithAutomaticReconnect(HubConstants.RetryPolicy), onError, cancellationToken);
        
        return new EventAcceptService(connection);
    }

    /// <summary>
    /// Offset is server time minus local time: server 12:00:05 against local 12:00:00 gives +5 s.
    /// Zero when Events is off or the request fails, and request latency is part of the value.
    /// </summary>
    public async Task<TimeSpan> TryGetTimeOffset(CancellationToken cancellationToken)
    {
        if (!_features.Contains(Features.Events))
        {
            return TimeSpan.Zero;
        }

        var requiredResult = await _enterpriseServiceHttp.StatusApi.GetTime(cancellationToken);

        var result = TimeSpan.Zero;
        if (requiredResult.TryGetResult(out DateTime time, out _))
        {
            result = time - DateTime.Now;
        }

        return result;
    }

    public async Task<IReadOnlyList<string>> TryGetToDoList(ToDoListId? id, Action<string> onError, CancellationToken cancellationToken)
    {
        // A null id returns null with no request.
        if (id is null)
        {
            return await Task.FromResult<IReadOnlyList<string>>(null);
        }

        // get from server
        var result = await _enterpriseServiceHttp.EventsHandlingConfigApi.GetToDoListAsync(id.Value, cancellationToken);

        // On failure, onError gets the last error, the reporter gets all of them, and the result
        // is null.
        if (result.TryGetResult(out var toDoList, out var errors))
        {
            return toDoList.Actions;
        }

        var lastError = errors.LastOrDefault();
        if (lastError is not null)
        {
            onError(lastError);
        }

        ReportErrors(errors);

        return null;
    }

    public async Task<IEnumerable<HistoryActionBase>> TryGetHistory(HandlingEventId? id, Action<string> onError, CancellationToken cancellationToken)
    {
        // A null id returns null with no request.
        if (id is null)
        {
            return await Task.FromResult<IEnumerable<HistoryActionBase>>(null);
        }

        // get from server
        var result = await _enterpriseServiceHttp.EventsHandlingHistoryApi.GetEventHistoryAsync(id.Value, cancellationToken);
        
        // Failure handling matches TryGetToDoList: last error to onError, all errors reported,
        // null returned.
        if (result.TryGetResult(out var history, out var errors))
        {
            return history.Actions;
        }

        var lastError = errors.LastOrDefault();
        if (lastError is not null)
        {
            onError(lastError);
        }

        ReportErrors(errors);

        return null;
    }

    /// <summary>
    /// Explicit implementation: the backup service counts as active only when ChannelsReserving is
    /// among the features.
    /// </summary>
    bool IBackupChannelService.IsActive => _features.Contains(Features.ChannelsReserving);

    /// <summary>
    /// Range overload. The request is wrapped in a lambda so the shared helper can skip it when no
    /// channels are given.
    /// </summary>
    public Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(
        VideoServerId serverId,
        IReadOnlyList<uint> channelsIndices,
        TimeRange range,
        IBackupChannelServiceReporter reporter,
        CancellationToken cancellationToken)
    {
        return TryGetBackupHistoryInternalAsync(
            channelsIndices,
            () => _enterpriseServiceHttp.ChannelsReservingApi.GetHistoryAsync(
                serverId,
                channelsIndices,
                range.Start,
                range.End,
                cancellationToken),
            reporter);
    }

    /// <summary>
    /// Single-time overload; it shares the empty-list check, ordering and error handling through
    /// the same helper.
    /// </summary>
    public Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryAsync(
        VideoServerId serverId,
        IReadOnlyList<uint> channelsIndices,
        DateTime time,
        IBackupChannelServiceReporter reporter,
        CancellationToken cancellationToken)
    {
        return TryGetBackupHistoryInternalAsync(
            channelsIndices,
            () => _enterpriseServiceHttp.ChannelsReservingApi.GetHistoryAsync(
                serverId,
                channelsIndices,
                time,
                cancellationToken),
            reporter);
    }

    /// <summary>
    /// Returns an empty set when no channels are given, a sorted set on success, and null on
    /// failure, so callers can tell "nothing asked" from "request failed".
    /// </summary>
    private async Task<SortedSet<ChannelReservingRecord>> TryGetBackupHistoryInternalAsync(
        IReadOnlyList<uint> channelsIndices,
        Func<Task<Enterprise.SDK.Core.WebRequiredResult<IReadOnlyList<ChannelReservingRecord>>>> doRequest,
        IBackupChannelServiceReporter reporter)
    {
        if (channelsIndices.Count == 0)
        {
            return new();
        }

        var requiredResult = await doRequest();

        if (requiredResult.TryGetResult(out var reservingRecords, out var errors))
        {
            // Records are ordered by start on the reserved server; records with equal start times
            // keep the order in which the server returned them.
            var order = new Dictionary<ChannelReservingRecord, int>();
            for (var i = 0; i < reservingRecords.Count; i++)
            {
                // Maps each record to its position. Records that are equal as keys end up with the
                // last index, compare as equal, and the set keeps only one of them.
                order[reservingRecords[i]] = i;
            }

            // Example: starts 10, 5, 10 at positions 0, 1, 2 come out as 5, 10 (position 0), 10
            // (position 2).
            return new SortedSet<ChannelReservingRecord>(reservingRecords, Comparer<ChannelReservingRecord>.Create((x, y) =>
            {
                var byStart = x.RangeOnReservedServer.Start.CompareTo(y.RangeOnReservedServer.Start);
                // Records not in the map get -1, which puts them before returned records with the
                // same start.
                return byStart != 0 ? byStart : order.GetValueOrDefault(x, -1).CompareTo(order.GetValueOrDefault(y, -1));
            }));
        }

        // but if all this didn't succeed - in the passed "reporter"
        // error reports (strings, as for now) are added
        foreach (var error in errors)
        {
            // Errors go only to the reporter passed in, not to the service-wide reporter.
            reporter.AddError(error);
        }

        return null;
    }

    public async Task<IReadOnlyList<DaysOfChannelHistory>> GetBackupHistoryDaysAsync(VideoServerId serverId, IReadOnlyList<uint> channelsIndices, IBackupChannelServiceReporter reporter, CancellationToken cancellationToken)
    {
   
        // No channels gives an empty array with no request; a failed request gives null after its
        // errors go to the passed reporter.
        if (channelsIndices.Count == 0)
        {
            return Array.Empty<DaysOfChannelHistory>();
        }

        var requiredResult = await _enterpriseServiceHttp.ChannelsReservingApi.GetDaysOfHistoryAsync(serverId, channelsIndices, cancellationToken);
        

        if (requiredResult.TryGetResult(out var daysOfHistory, out var errors))
        {
            return daysOfHistory;
        }

        // but if all this didn't succeed - in the passed "reporter"
        // error reports (strings, as for now) are added
        foreach (var error in errors)
        {
            reporter.AddError(error);
        }

        return null;
    }

    /// <summary>
    /// Receives SSE client errors; nothing is done with them here.
    /// </summary>
    private void SseClientOnError(TelreRex.Enterprise.SDK.ServerSentEventsClient sender, Exception exception)
    {
    }
    
    private void OnIsConnectedChanged(TelreRex.Enterprise.SDK.ServerSentEventsClient sender, bool isConnected)
    {
        // Passes the SSE state change on with this service as sender.
        IsConnectedChanged?.Invoke(this, isConnected);
    }

    private void ReportErrors(IReadOnlyList<string> errors)
    {
        // One reporter call per error, in list order.
        foreach (var error in errors)
        {
            _reporter.EnterpriseServerError(error);
        }
    }


    /// <summary>
    /// Dispatches SSE events by name; unknown names are ignored. A list event whose payload fails
    /// to parse leaves that cache as it was, and a JSON null makes it empty.
    /// </summary>
    private void OnNewEvent(ServerSentEventsClient sender, string name, string data, string id, int? retry)
    {
        switch (name)
        {
            case "servers":
                try
                {
                    _videoServers = JsonSerializer.Deserialize<IReadOnlyList<VideoServerDescription>>(data, JsonSerializerOptions) ?? Array.Empty<VideoServerDescription>();
                }
                catch (Exception)
                {
                }
                break;
            case "analytics_servers":
                try
                {
                    _analyticsServers = JsonSerializer.Deserialize<IReadOnlyList<AnalyticsServerDescription>>(data, JsonSerializerOptions) ?? Array.Empty<AnalyticsServerDescription>();
                }
                catch (Exception)
                {
                }
                break;
            case "video_server_removed":
                var videoServerId = JsonSerializer.Deserialize<VideoServerId>(data, JsonSerializerOptions);
                if (videoServerId is not null)
                {
                    // Builds a filtered copy rather than removing in place, then raises the event,
                    // so handlers already see the pruned list.
                    _videoServers = _videoServers.Where(item => item.Id != videoServerId).ToList();
                    VideoServerRemoved?.Invoke(this, videoServerId);
                }
                break;
            case "analytics_server_removed":
                var analyticsServerId = JsonSerializer.Deserialize<AnalyticsServerId>(data, JsonSerializerOptions);
                if (analyticsServerId is not null)
                {
                    // Same as the video case: the cache is pruned first and handlers are notified
                    // afterwards.
                    _analyticsServers = _analyticsServers.Where(item => item.Id != analyticsServerId).ToList();
                    AnalyticsServerRemoved?.Invoke(this, analyticsServerId);
                }
                break;
        }
    }
    
    /// <summary>
    /// Base for per-server permission feeds: it listens to one SSE event name, lets the subclass
    /// parse the payload, and raises PermissionsChanged only for its own server id.
    /// </summary>
    private abstract class ServerPermissionsSubscription<TId, TPermission> : IServerPermissionsSubscription<TId, TPermission> where TId : IServerId
    {
        private readonly ServerSentEventsClient _sseClient;
        private TId ServerId { get; }
        private string EventName { get; }

        protected ServerPermissionsSubscription(TId serverId, ServerSentEventsClient sseClient, string eventName)
        {
            ServerId = serverId;
            EventName = eventName;
            _sseClient = sseClient;
            // Subscribes during construction; the handler stays attached until Dispose.
            _sseClient.NewEvent += OnNewEvent;
        }

        public event Action<ServerPermissionsArgs<TId, TPermission>> PermissionsChanged;

        public virtual void Dispose()
        {
            _sseClient.NewEvent -= OnNewEvent;
        }

        private void OnNewEvent(ServerSentEventsClient sender, string name, string data, string id, int? retry)
        {
            // Events with other names are skipped before any parsing.
            if (name != EventName)
            {
                return;
            }

            ServerPermissionsArgs<TId, TPermission> eventArgs;
            try
            {
                eventArgs = Deserialize(data);
            }
            catch (Exception)
            {
                // A payload that fails to parse is dropped without raising anything.
                return;
            }
            // Drops a null result and any event whose server compares as different from this
            // subscription's id.
            if (eventArgs is not null && eventArgs.Server.CompareTo(ServerId) == 0)
            {
                PermissionsChanged?.Invoke(eventArgs);
            }
        }

        /// <summary>
        /// May return null for an empty payload; exceptions are caught by the caller.
        /// </summary>
        protected abstract ServerPermissionsArgs<TId, TPermission> Deserialize(string data);
    }

    /// <summary>
    /// Listens for "permissions" events and turns them into video-server permission arguments.
    /// </summary>
    private sealed class VideoServerPermissionsSubscription(VideoServerId serverId, ServerSentEventsClient sseClient)
        : ServerPermissionsSubscription<VideoServerId, IServerPermissions>(serverId, sseClient, "permissions")
    {
        protected override ServerPermissionsArgs<VideoServerId, IServerPermissions> Deserialize(string data)
        {
            var eventArgs = JsonSerializer.Deserialize<ServerPermissionsChangedEventArgs>(data, JsonSerializerOptions);
            return eventArgs is null
                ? null
                : new(eventArgs.ServerId, eventArgs.Permissions);
        }
    }
    /// <summary>
    /// Listens for "analytics_permissions" events and turns them into analytics permission
    /// arguments.
    /// </summary>
    private sealed class AnalyticsServerPermissionsSubscription(AnalyticsServerId serverId, ServerSentEventsClient sseClient)
        : ServerPermissionsSubscription<AnalyticsServerId, AnalyticsServerPermissions>(serverId, sseClient, "analytics_permissions")
    {
        protected override ServerPermissionsArgs<AnalyticsServerId, AnalyticsServerPermissions> Deserialize(string data)
        {
            var eventArgs = JsonSerializer.Deserialize<AnalyticsServerPermissionsChangedEventArgs>(data, JsonSerializerOptions);
            return eventArgs is null
                ? null
                : new(eventArgs.ServerId, eventArgs.Permissions);
        }
    }
    
    /// <summary>
    /// Keeps a one-user security model built from the local security settings and updates it in
    /// place on "user_composed_local_security_changed" events, so the instance exposed through
    /// SecurityModel stays the same object.
    /// </summary>
    private sealed class LocalSecuritySubscription : IDisposable
    {
        private readonly ServerSentEventsClient _sseClient;

        public SecurityModel SecurityModel { get; }
        public LocalSecuritySubscription(LocalSecurity securityModel, string userName, ServerSentEventsClient sseClient)
        {
            // Starts with every permission granted; ApplyUserSettings then removes the forbidden
            // ones.
            var securityUser = SecurityUser.CreateAllPermissions(userName);
            
            ApplyUserSettings(securityModel, securityUser);
            
            SecurityModel = new()
            {
                CommonSecuritySettings = new()
                {
                    BlockTabConnections = false,
                    NeedWatermark = securityModel.PutWatermark
                },
                SecurityUsers = { securityUser }
            };
            _sseClient = sseClient;
            _sseClient.NewEvent += OnNewEvent;
        }

        public void Dispose()
        {
            _sseClient.NewEvent -= OnNewEvent;
        }
        
        private void OnNewEvent(ServerSentEventsClient sender, string name, string data, string id, int? retry)
        {
            if (name != "user_composed_local_security_changed")
            {
                return;
            }

            UserLocalSecurity eventArgs;
            try
            {
                eventArgs = JsonSerializer.Deserialize<UserLocalSecurity>(data, JsonSerializerOptions);
            }
            catch (Exception)
            {
                // A malformed payload leaves the current model unchanged.
                return;
            }

            if (eventArgs is not null)
            {
                // Changes the existing objects rather than replacing them, so anyone holding
                // SecurityModel sees the update.
                SecurityModel.CommonSecuritySettings.NeedWatermark = eventArgs.LocalSecurity.PutWatermark;
                
                // The constructor adds exactly one user, so this is that user.
                var securityUser = SecurityModel.SecurityUsers.FirstOrDefault();
                if (securityUser is not null)
                {
                    ApplyUserSettings(eventArgs.LocalSecurity, securityUser);
                }
            }
        }

        /// <summary>
        /// Each flag is the opposite of a Forbid setting: ForbidReports true gives ExportReport
        /// false. Other user fields keep the values from CreateAllPermissions.
        /// </summary>
        private static void ApplyUserSettings(LocalSecurity securityModel, SecurityUser securityUser)
        {
            securityUser.ExportReport = !securityModel.ForbidReports;
            securityUser.ExportSnapshots = !securityModel.ForbidSnapshots;
            securityUser.ExportVideo = !securityModel.ForbidArchiveExport;
            securityUser.EditProfile = !securityModel.ForbidSettings;
        }
    }
}
