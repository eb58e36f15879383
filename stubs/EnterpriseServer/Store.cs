// Part of the enterprise server stand-in (see EnterpriseServer.cs): the in-memory state and its rules.
using TelreRex.Client.ViewModels;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.SDK.API;
using TelreRex.Enterprise.SDK.Models;
using static TelreRex.Enterprise.SDK.Models.LocalSecurityApi;

namespace EnterpriseServer;

public sealed class Store
{
    public sealed class User
    {
        public required UserId Id { get; init; }
        public required string Name { get; set; }
        public required string Password { get; set; }
        public required RoleId Role { get; init; }
        public bool IsAdmin { get; init; }
        public UserGroupId? Group { get; set; }
        public string? ProfileName { get; set; }
        public bool? UseAuthServer { get; set; }
        public LocalSecurity LocalSecurity { get; set; } = new(false, false, false, false, false);
    }

    public sealed record Group(UserGroupId Id, string Name, UserGroupId? Parent);

    public sealed class VideoServer
    {
        public required VideoServerId Id { get; init; }
        public required ServerAddress Address { get; init; }
        public required string Title { get; init; }
        public required DateTime RequestTime { get; init; }
        public required IReadOnlyList<VideoServersApi.ChannelDescription> Channels { get; init; }
        public string? Password { get; set; }
    }

    public sealed class NvrServer
    {
        public required NvrServerId Id { get; init; }
        public required string Title { get; init; }
        public required DateTime RequestTime { get; init; }
        public string? Password { get; set; }
    }

    /// <summary>
    /// An alarm event and every state it went through, oldest first.
    /// </summary>
    public sealed class AlarmEvent
    {
        public required List<EventsHandlingHub.HandlingEventDTO> States { get; init; }
        public EventsHandlingHub.HandlingEventDTO Last => States[^1];
    }

    private readonly object _lock = new();
    public readonly List<User> Users = [];
    public readonly List<Group> Groups = [];
    public readonly Dictionary<string, byte[]> Profiles = [];
    public readonly List<VideoServer> VideoServers = [];
    public readonly List<NvrServer> NvrServers = [];
    public readonly Dictionary<(RoleId, VideoServerId), ServerPermissions> Permissions = [];
    public readonly List<VideoServerId> BackupServers = [];
    public readonly List<ChannelsReservingApi.ReservingChannelConfig> ReservingChannels = [];
    public readonly List<UserActionsApi.UserAction> UserActions = [];
    public readonly Dictionary<HandlingEventId, AlarmEvent> Events = [];
    public readonly List<AnalyticsServerDescription> AnalyticsServers = [];
    public readonly Dictionary<(RoleId, AnalyticsServerId), AnalyticsServerPermissions> AnalyticsPermissions = [];
    public readonly Dictionary<ToDoListId, EventsHandlingConfigApi.ToDoList> ToDoLists = [];
    /// <summary>
    /// What the backup servers recorded in place of reserved channels, as the video servers report it.
    /// </summary>
    public readonly List<ChannelReservingRecord> ReservingHistory = [];
    /// <summary>
    /// The enterprise users that a video server knows by its own user ids.
    /// </summary>
    public readonly Dictionary<(VideoServerId, uint), UserId> InternalUserIds = [];
    private readonly List<Action<EventsHandlingHub.HandlingEventDTO>> _eventListeners = [];

    /// <summary>
    /// Sends a notification by name to one user (or to all for null) on the hub and the event stream.
    /// </summary>
    public Action<UserId?, string, object> Notify { get; set; } = (_, _, _) => { };

    public T Locked<T>(Func<T> action)
    {
        lock (_lock)
            return action();
    }

    public User AddUser(string name, string password, bool isAdmin = false, UserGroupId? group = null, string? profileName = null)
    {
        var user = new User
        {
            Id = new UserId(Guid.NewGuid()), Name = name, Password = password, Role = new RoleId(Guid.NewGuid()),
            IsAdmin = isAdmin, Group = group, ProfileName = profileName
        };
        lock (_lock)
        {
            if (Users.Any(u => u.Name == name))
                throw new InvalidOperationException($"User {name} exists");
            Users.Add(user);
        }

        return user;
    }

    public User? FindUser(UserId id) => Locked(() => Users.FirstOrDefault(u => u.Id == id));

    /// <summary>
    /// A video server asks to be connected; it is listed among the requests until an administrator
    /// configures it.
    /// </summary>
    public void RequestVideoServer(VideoServerId id, ServerAddress address, string title, IReadOnlyList<string> channelTitles)
    {
        var channels = channelTitles.Select((t, i) => new VideoServersApi.ChannelDescription((uint)i, t)).ToList();
        lock (_lock)
            VideoServers.Add(new VideoServer { Id = id, Address = address, Title = title, RequestTime = DateTime.UtcNow, Channels = channels });
    }

    public VideoServer? FindVideoServer(string id) => Locked(() => VideoServers.FirstOrDefault(s => s.Id.ToString() == id));

    /// <summary>
    /// An administrator gives a role rights on a video server; its users hear of it.
    /// </summary>
    public void SetPermissions(User user, VideoServerId serverId, ServerPermissions permissions)
    {
        lock (_lock)
            Permissions[(user.Role, serverId)] = permissions;
        var args = new ServerPermissionsChangedEventArgs(serverId, user.Role, permissions);
        foreach (var member in Locked(() => Users.Where(u => u.Role == user.Role).ToList()))
            Notify(member.Id, "permissions", args);
    }

    public ServerPermissions GetPermissions(User user, VideoServerId serverId)
        => Locked(() => Permissions.GetValueOrDefault((user.Role, serverId)))
           ?? new ServerPermissions(TelreRex.Enterprise.Domain.Shared.Security.Permissions.Empty, TelreRex.Enterprise.Domain.Shared.Security.Permissions.Empty, [], AccessLevel.ZeroLevel, 0);

    public List<ChannelReservingRecord> GetReservingHistory(string serverId, IReadOnlyCollection<uint> channels) => Locked(() =>
        ReservingHistory.Where(r => r.ReservedChannel.ServerId.ToString() == serverId && channels.Contains(r.ReservedChannel.Index)).ToList());

    public void AddUserAction(UserActionsApi.UserAction action)
    {
        lock (_lock)
            UserActions.Add(action);
    }

    /// <summary>
    /// A detector raised an alarm: it waits for an operator.
    /// </summary>
    public HandlingEventId RaiseAlarmEvent(VideoServerId serverId, uint channelIndex, string channelName,
        AnalyticsEventKind kind, TriggerIdentity trigger, HandlingEventSeverity severity, ToDoListId? toDoList = null)
    {
        var id = new HandlingEventId(Guid.NewGuid());
        var dto = new EventsHandlingHub.HandlingEventDTO(EventsHandlingHub.HandlingEventKind.New, id, DateTime.UtcNow, null,
            new EventsHandlingHub.SourceDescriptionDTO(EventsHandlingHub.ServerKind.Domination, serverId.ToString(), channelIndex, channelName),
            new AnalyticsEventId(Guid.NewGuid()), kind, trigger, severity, toDoList, null, null);
        lock (_lock)
            Events[id] = new AlarmEvent { States = [dto] };
        Publish(dto);
        return id;
    }

    /// <summary>
    /// Moves an event to a new state on behalf of an operator, or tells why it can't: an event is
    /// held by the operator who captured it until it is released or closed.
    /// </summary>
    public string? Handle(HandlingEventId id, UsersApi.UserDescription @operator, EventsHandlingHub.HandlingEventKind kind, string? comment)
    {
        EventsHandlingHub.HandlingEventDTO next;
        lock (_lock)
        {
            if (!Events.TryGetValue(id, out var @event))
                return $"Event {id} not found";
            var last = @event.Last;
            bool closed = last.Kind is EventsHandlingHub.HandlingEventKind.Handled
                or EventsHandlingHub.HandlingEventKind.MarkedAsFalse or EventsHandlingHub.HandlingEventKind.MarkedAsDouble;
            bool held = last.Kind is EventsHandlingHub.HandlingEventKind.Captured or EventsHandlingHub.HandlingEventKind.Processing;
            if (closed)
                return $"Event {id} is closed";
            if (kind == EventsHandlingHub.HandlingEventKind.Captured)
            {
                if (held)
                    return $"Event {id} is held by {last.Operator?.UserName}";
            }
            else if (!held || last.Operator?.UserId != @operator.UserId)
            {
                return $"Event {id} is not held by {@operator.UserName}";
            }

            next = last with { Kind = kind, TimeStamp = DateTime.UtcNow, Operator = @operator, OperatorComment = comment };
            @event.States.Add(next);
        }

        Publish(next);
        return null;
    }

    /// <summary>
    /// Events not yet closed whose alarm came at or after <paramref name="start"/>, oldest first,
    /// with their states.
    /// </summary>
    public IReadOnlyList<EventsHandlingHub.HandlingEventDTO> GetUnhandled(DateTime start, int count) => Locked(() =>
        Events.Values
            .Where(e => e.States[0].TimeStamp >= start.ToUniversalTime() && e.Last.Kind is not (EventsHandlingHub.HandlingEventKind.Handled
                or EventsHandlingHub.HandlingEventKind.MarkedAsFalse or EventsHandlingHub.HandlingEventKind.MarkedAsDouble))
            .OrderBy(e => e.States[0].TimeStamp)
            .Take(count)
            .SelectMany(e => e.States)
            .ToList());

    /// <summary>
    /// Calls <paramref name="listener"/> with each state from now on, after the states of the last
    /// <paramref name="history"/>; dispose the result to stop.
    /// </summary>
    public IDisposable ListenEvents(TimeSpan history, Action<EventsHandlingHub.HandlingEventDTO> listener)
    {
        lock (_lock)
        {
            var since = DateTime.UtcNow - history;
            foreach (var dto in Events.Values.SelectMany(e => e.States).Where(s => s.TimeStamp >= since).OrderBy(s => s.TimeStamp))
                listener(dto);
            _eventListeners.Add(listener);
        }

        return new Unsubscriber(() => { lock (_lock) _eventListeners.Remove(listener); });
    }

    private void Publish(EventsHandlingHub.HandlingEventDTO dto)
    {
        foreach (var listener in Locked(() => _eventListeners.ToList()))
            listener(dto);
    }

    private sealed class Unsubscriber(Action dispose) : IDisposable
    {
        public void Dispose() => dispose();
    }
}
