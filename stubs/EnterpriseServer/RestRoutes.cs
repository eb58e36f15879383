// Part of the enterprise server stand-in (see EnterpriseServer.cs): the REST routes that the SDK's
// API classes call. Errors come back as a JSON list of messages, as the SDK reads them.
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication.Negotiate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.SDK.API;
using TelreRex.Enterprise.SDK.Core;
using static TelreRex.Enterprise.SDK.Models.LocalSecurityApi;
using static TelreRex.Enterprise.SDK.Models.PermissionsApi;

namespace EnterpriseServer;

public static class RestRoutes
{
    private static IResult Error(int status, string message) => Results.Json(new[] { message }, statusCode: status);

    private static IResult NotFound(string what) => Error(StatusCodes.Status404NotFound, $"{what} not found");

    private static Store.User? Caller(HttpContext context, Store store)
        => Guid.TryParse(context.User.FindFirstValue(Tokens.SubjectClaim), out var id) ? store.FindUser(new UserId(id)) : null;

    private static UsersTreeItem ToTreeItem(Store.User u) => new UsersApi.User(u.Id.InternalId, u.Name, u.ProfileName, u.UseAuthServer);

    public static void Map(WebApplication app)
    {
        var store = app.Services.GetService(typeof(Store)) as Store ?? throw new InvalidOperationException();
        var tokens = app.Services.GetService(typeof(Tokens)) as Tokens ?? throw new InvalidOperationException();
        var api = app.MapGroup("/api");
        var user = api.MapGroup("").RequireAuthorization();
        var admin = api.MapGroup("").RequireAuthorization(Tokens.AdminRole);

        // Authentication
        IResult SignIn(Store.User? found, string refusal) => found is null
            ? Error(StatusCodes.Status401Unauthorized, refusal)
            : Results.Json(tokens.Issue(found.Id.ToString(), found.Name, found.IsAdmin ? Tokens.AdminRole : ""));
        api.MapPost("/Auth/login", (AuthenticationApi.Credentials credentials) => SignIn(
            store.Locked(() => store.Users.FirstOrDefault(u => u.Name == credentials.Login && u.Password == credentials.Password)), "Wrong login or password"));
        // A user who signs in through the domain (UseAuthServer), by the Windows identity that Negotiate proved.
        api.MapPost("/Auth/domainMember", (HttpContext context) =>
        {
            var name = UserName.Parse(context.User.Identity!.Name!);
            return SignIn(store.Locked(() => store.Users.FirstOrDefault(u => u.UseAuthServer == true && UserName.Parse(u.Name).IsApproximatelyEqual(name))),
                $"{name} does not sign in through the domain");
        }).RequireAuthorization(new AuthorizeAttribute { AuthenticationSchemes = NegotiateDefaults.AuthenticationScheme });
        api.MapPost("/Auth/refresh-token", (HttpContext context) => Results.Json(tokens.Issue(
            context.User.FindFirstValue(Tokens.SubjectClaim)!, context.User.FindFirstValue(Tokens.NameClaim)!,
            context.User.FindFirstValue(Tokens.RoleClaim) ?? ""))).RequireAuthorization();
        // An NVR server signs in with the password an administrator gave it; an unknown one is
        // put among the requests and told it was not found.
        api.MapPost("/Auth/nvr", (AuthenticationApi.NvrLoginRequest request) =>
        {
            var server = store.Locked(() =>
            {
                var found = store.NvrServers.FirstOrDefault(s => s.Id == request.ServerId);
                if (found is null)
                    store.NvrServers.Add(new Store.NvrServer { Id = request.ServerId, Title = request.Title, RequestTime = request.Time });
                return found;
            });
            if (server?.Password is null)
                return NotFound($"NVR server {request.ServerId}");
            return server.Password == request.Password
                ? Results.Json(tokens.Issue(server.Id.ToString(), server.Title, Tokens.NvrRole))
                : Error(StatusCodes.Status401Unauthorized, "Wrong NVR server password");
        });

        // Status
        api.MapGet("/status/features", () => new[] { Features.Events, Features.ChannelsReserving });
        api.MapGet("/status/time", () => DateTime.Now).RequireAuthorization();
        api.MapGet("/status/versionInfo", () => new VersionInfoApi.VersionInfo("1.2.0", "", "stand-in", ""));

        // Users, groups, profiles and local security
        admin.MapGet("/Users/tree", (Guid? objectGuid) => store.Locked(() =>
            store.Groups.Where(g => g.Parent?.InternalId == objectGuid)
                .Select(g => (UsersTreeItem)new UserGroupsApi.UsersGroup(g.Id.InternalId, g.Name))
                .Concat(store.Users.Where(u => u.Group?.InternalId == objectGuid).Select(ToTreeItem))
                .ToList()));
        admin.MapGet("/Users", (string? filter) => store.Locked(() =>
            store.Users.Where(u => filter is null || u.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)).Select(ToTreeItem).ToList()));
        admin.MapPost("/Users", (UsersApi.AddUserRequest request) =>
        {
            try
            {
                var added = store.AddUser(request.UserName, request.Password, false, request.GroupId, request.ProfileName);
                return Results.Json(new UsersApi.User(added.Id.InternalId, added.Name, added.ProfileName, added.UseAuthServer));
            }
            catch (InvalidOperationException e)
            {
                return Error(StatusCodes.Status409Conflict, e.Message);
            }
        });
        admin.MapPatch("/Users/{id:guid}", (Guid id, UsersApi.UpdateUserRequest request) =>
        {
            var found = store.FindUser(new UserId(id));
            if (found is null)
                return NotFound($"User {id}");
            store.Locked(() =>
            {
                found.Name = request.UserName;
                if (!string.IsNullOrEmpty(request.Password))
                    found.Password = request.Password;
                found.ProfileName = request.ProfileName;
                found.UseAuthServer = request.UseAuthServer;
                return found;
            });
            store.Notify(null, "user_properties_changed", new UserIdentity(found.Id, UserName.Parse(found.Name)));
            return Results.NoContent();
        });
        admin.MapDelete("/Users/{id:guid}", (Guid id) =>
        {
            var found = store.FindUser(new UserId(id));
            if (found is null)
                return NotFound($"User {id}");
            store.Locked(() => store.Users.Remove(found));
            store.Notify(null, "user_removed", new UserIdentity(found.Id, UserName.Parse(found.Name)));
            return Results.NoContent();
        });
        // An empty group moves the user to the top level.
        admin.MapPatch("/Users/{id:guid}/group", (Guid id, string? groupId) =>
        {
            var found = store.FindUser(new UserId(id));
            if (found is null)
                return NotFound($"User {id}");
            UserGroupId? group = Guid.TryParse(groupId, out var g) ? new UserGroupId(g) : null;
            if (group is not null && !store.Locked(() => store.Groups.Any(x => x.Id == group)))
                return NotFound($"Group {g}");
            store.Locked(() => found.Group = group);
            return Results.NoContent();
        });
        admin.MapGet("/Users/{id:guid}/localSecurity", (Guid id) =>
            store.FindUser(new UserId(id)) is { } found ? Results.Json(found.LocalSecurity) : NotFound($"User {id}"));
        // Unset flags keep their value.
        admin.MapPatch("/Users/{id:guid}/localSecurity", (Guid id, LocalSecurityUpdateRequest request) =>
        {
            var found = store.FindUser(new UserId(id));
            if (found is null)
                return NotFound($"User {id}");
            var old = found.LocalSecurity;
            found.LocalSecurity = new LocalSecurity(request.PutWatermark ?? old.PutWatermark, request.ForbidSnapshots ?? old.ForbidSnapshots,
                request.ForbidArchiveExport ?? old.ForbidArchiveExport, request.ForbidReports ?? old.ForbidReports,
                request.ForbidSettings ?? old.ForbidSettings);
            store.Notify(found.Id, "user_local_security_changed",
                new UsersApi.UserLocalSecurity(found.Id, UserName.Parse(found.Name), found.LocalSecurity));
            return Results.NoContent();
        });
        admin.MapGet("/Users/{id:guid}/permissions/video", (Guid id, string serverId) =>
        {
            var found = store.FindUser(new UserId(id));
            if (found is null || !VideoServerId.TryCreate(serverId, out var server))
                return NotFound($"User {id}");
            var permissions = store.GetPermissions(found, server);
            return Results.Json(new VideoServerPermissions(permissions.Server, permissions.Log, permissions.AccessLevelForEvents, permissions.TxLimit));
        });
        admin.MapPost("/UserGroups", (UserGroupsApi.AddUserGroupRequest request) =>
        {
            var group = new Store.Group(new UserGroupId(Guid.NewGuid()), request.GroupName, request.ParentGroupId);
            store.Locked(() => { store.Groups.Add(group); return group; });
            return Results.Json(new UserGroupsApi.UsersGroup(group.Id.InternalId, group.Name));
        });
        admin.MapPatch("/UserGroups/{id:guid}", (Guid id, UserGroupsApi.UpdateUserGroupRequest request) => store.Locked(() =>
        {
            int index = store.Groups.FindIndex(g => g.Id.InternalId == id);
            if (index < 0)
                return NotFound($"Group {id}");
            store.Groups[index] = store.Groups[index] with { Name = request.GroupName };
            return Results.NoContent();
        }));
        // A group that still holds users or groups is not removed.
        admin.MapDelete("/UserGroups/{id:guid}", (Guid id) => store.Locked(() =>
        {
            if (store.Users.Any(u => u.Group?.InternalId == id) || store.Groups.Any(g => g.Parent?.InternalId == id))
                return Error(StatusCodes.Status409Conflict, $"Group {id} is not empty");
            return store.Groups.RemoveAll(g => g.Id.InternalId == id) == 0 ? NotFound($"Group {id}") : Results.NoContent();
        }));
        admin.MapGet("/UsersProfiles", () => store.Locked(() => store.Profiles.Keys.Order().ToArray()));
        admin.MapGet("/UsersProfiles/{name}", (string name) =>
            store.Locked(() => store.Profiles.GetValueOrDefault(name)) is { } data ? Results.Json(data) : NotFound($"Profile {name}"));
        admin.MapPut("/UsersProfiles/{name}", (string name, UsersProfilesApi.AddProfileRequest request) =>
        {
            store.Locked(() => store.Profiles[name] = Convert.FromBase64String(request.Base64Data));
            return Results.NoContent();
        });
        admin.MapDelete("/UsersProfiles/{name}", (string name) =>
            store.Locked(() => store.Profiles.Remove(name)) ? Results.NoContent() : NotFound($"Profile {name}"));

        // The signed-in user's own settings
        user.MapGet("/ClientSettings/profile", (HttpContext c) =>
            Results.Json(Caller(c, store) is { ProfileName: { } name } ? store.Locked(() => store.Profiles.GetValueOrDefault(name, [])) : []));
        user.MapGet("/ClientSettings/localSecurity", (HttpContext c) =>
            Caller(c, store) is { } found ? Results.Json(found.LocalSecurity) : NotFound("User"));
        user.MapGet("/ClientSettings/userDescription", (HttpContext c) =>
            Caller(c, store) is { } found ? Results.Json(new UsersApi.UserDescription(found.Id, UserName.Parse(found.Name))) : NotFound("User"));

        // Video servers: a request becomes a configured server once an administrator gives its password.
        admin.MapGet("/VideoServers/new", () => store.Locked(() => store.VideoServers.Where(s => s.Password is null)
            .Select(s => new VideoServersApi.RequestsListEntry(s.RequestTime, s.Id, s.Address, s.Title)).ToList()));
        admin.MapDelete("/VideoServers/new", () =>
        {
            store.Locked(() => store.VideoServers.RemoveAll(s => s.Password is null));
            return Results.NoContent();
        });
        admin.MapGet("/VideoServers", () => store.Locked(() => store.VideoServers.Where(s => s.Password is not null)
            .Select(s => new VideoServersApi.ServersListEntry(s.Id, s.Address, s.Title, false, null)).ToList()));
        admin.MapPost("/VideoServers/{id}", (string id, ChangePasswordRequest request) =>
        {
            if (store.FindVideoServer(id) is not { } server)
                return NotFound($"Video server {id}");
            server.Password = request.Password;
            return Results.NoContent();
        });
        admin.MapPatch("/VideoServers/{id}/password", (string id, ChangePasswordRequest request) =>
        {
            if (store.FindVideoServer(id) is not { Password: not null } server)
                return NotFound($"Video server {id}");
            server.Password = request.Password;
            return Results.NoContent();
        });
        admin.MapDelete("/VideoServers/{id}", (string id, bool updateUsers) =>
        {
            if (store.FindVideoServer(id) is not { } server)
                return NotFound($"Video server {id}");
            store.Locked(() => store.VideoServers.Remove(server));
            store.Notify(null, "video_server_removed", server.Id);
            return Results.NoContent();
        });
        admin.MapGet("/VideoServers/{id}/channels", (string id) =>
            store.FindVideoServer(id) is { } server ? Results.Json(server.Channels) : NotFound($"Video server {id}"));
        admin.MapGet("/VideoServersPermissionAudit", (Guid userId, string serverId, PermissionObjectType permissionObjectType, int? channelIndex) =>
        {
            var found = store.FindUser(new UserId(userId));
            if (found is null || !VideoServerId.TryCreate(serverId, out var server))
                return NotFound($"User {userId}");
            var permissions = store.GetPermissions(found, server);
            var channels = channelIndex is { } i ? permissions.Channels.Skip(i).Take(1) : permissions.Channels;
            IEnumerable<Permissions> parts = permissionObjectType switch
            {
                PermissionObjectType.Server => [permissions.Server],
                PermissionObjectType.Log => [permissions.Log],
                PermissionObjectType.Channel => channels.Select(Permissions.CreateFrom),
                _ => channels.Select(c => c.AudioPermissions)
            };
            var role = new RoleIdentity(found.Role, found.Name);
            return Results.Json(parts.Select(x => new PermissionAuditItem<Permissions>(role, x)).ToList());
        });

        // NVR servers
        admin.MapGet("/NvrServers/new", () => store.Locked(() => store.NvrServers.Where(s => s.Password is null)
            .Select(s => new NvrServersApi.RequestsListEntry(s.RequestTime, s.Id, s.Title)).ToList()));
        admin.MapGet("/NvrServers", () => store.Locked(() => store.NvrServers.Where(s => s.Password is not null)
            .Select(s => new NvrServersApi.ServersListEntry(s.Id, s.Title, false, "")).ToList()));
        admin.MapPost("/NvrServers/{id:guid}", (Guid id, ChangePasswordRequest request) =>
        {
            var server = store.Locked(() => store.NvrServers.FirstOrDefault(s => s.Id.InternalId == id));
            if (server is null)
                return NotFound($"NVR server {id}");
            server.Password = request.Password;
            return Results.NoContent();
        });

        // Channel reservation
        admin.MapGet("/ChannelsReserving/backupServers", () => store.Locked(() => store.BackupServers
            .Select(id => store.VideoServers.First(s => s.Id == id))
            .Select(s => new VideoServersApi.ServersListEntry(s.Id, s.Address, s.Title, false, null)).ToList()));
        admin.MapPut("/ChannelsReserving/backupServers", (List<string> ids) =>
        {
            var servers = ids.Select(store.FindVideoServer).ToList();
            if (servers.Any(s => s?.Password is null))
                return NotFound("Video server");
            store.Locked(() => { store.BackupServers.Clear(); store.BackupServers.AddRange(servers.Select(s => s!.Id)); return 0; });
            return Results.NoContent();
        });
        admin.MapGet("/ChannelsReserving/reservingChannels", () => store.Locked(() => store.ReservingChannels
            .Select(r => (r, s: store.VideoServers.First(s => s.Id == r.VideoServerId)))
            .Select(x => new ChannelsReservingApi.ReservingChannelDescription(x.r.VideoServerId, x.s.Title, x.r.ChannelId,
                x.s.Channels.First(c => c.Id == x.r.ChannelId).Title, x.r.Priority))
            .OrderBy(d => d.Priority).ToList()));
        // Only channels of configured servers that are not backup servers can be reserved.
        admin.MapPut("/ChannelsReserving/reservingChannels", (List<ChannelsReservingApi.ReservingChannelConfig> channels) =>
        {
            foreach (var c in channels)
            {
                var server = store.FindVideoServer(c.VideoServerId.ToString());
                if (server?.Password is null || server.Channels.All(x => x.Id != c.ChannelId))
                    return NotFound($"Channel {c.VideoServerId}/{c.ChannelId}");
                if (store.Locked(() => store.BackupServers.Contains(c.VideoServerId)))
                    return Error(StatusCodes.Status409Conflict, $"{c.VideoServerId} is a backup server");
            }

            store.Locked(() => { store.ReservingChannels.Clear(); store.ReservingChannels.AddRange(channels); return 0; });
            return Results.NoContent();
        });

        // A client connecting to a video server has the connection approved and learns its rights.
        user.MapPost("/AcquireApprove", (HttpContext c, AcquireApproveApi.Request request) =>
        {
            var caller = Caller(c, store);
            var server = store.FindVideoServer(request.ServerId.ToString());
            if (caller is null || server?.Password is null)
                return NotFound($"Video server {request.ServerId}");
            var permissions = store.GetPermissions(caller, server.Id);
            var address = c.Connection.RemoteIpAddress?.ToString() ?? "";
            if (string.IsNullOrEmpty(request.Token) || !permissions.Server.CanConnect)
            {
                store.AddUserAction(new UserActionsApi.UserFailedToLoginAction(DateTime.UtcNow, server.Id, server.Title, caller.Id, caller.Name, address));
                return Error(StatusCodes.Status403Forbidden, $"{caller.Name} may not connect to {server.Title}");
            }

            store.AddUserAction(new UserActionsApi.UserLoggedInAction(DateTime.UtcNow, server.Id, server.Title, caller.Id, caller.Name, address));
            return Results.Json(new AcquireApproveApi.ConnectionResult(permissions));
        });

        // User actions: every given condition must hold; the filters, when any, choose the kinds.
        admin.MapPost("/UserActions", (UserActionsApi.GetEventsRequest r) => store.Locked(() => store.UserActions
            .Where(a => a.ServerId == r.ServerId && (r.UserId is null || a.UserId == r.UserId)
                && (r.UserName is null || a.UserName == r.UserName) && (r.UserAddress is null || a.UserAddress == r.UserAddress)
                && (r.Start is null || a.Timestamp >= r.Start.Value.ToUniversalTime()) && (r.End is null || a.Timestamp <= r.End.Value.ToUniversalTime())
                && (r.Filters.Count == 0 || r.Filters.Any(f => f.GetType().Name == a.GetType().Name + "Filter")))
            .ToList()));

        // The servers the signed-in user reaches: video servers it may connect to, analytics servers it has a role on.
        user.MapGet("/AvailableVideoServers", (HttpContext c) => Caller(c, store) is { } caller
            ? Results.Json(store.Locked(() => store.VideoServers.Where(s => s.Password is not null).ToList())
                .Where(s => store.GetPermissions(caller, s.Id).Server.CanConnect)
                .Select(s => new VideoServerDescription(s.Id, s.Address, null!, s.Title)).ToList())
            : NotFound("User"));
        user.MapGet("/AvailableAnalyticsServers", (HttpContext c) => Caller(c, store) is { } caller
            ? Results.Json(store.Locked(() => store.AnalyticsServers
                .Where(s => store.AnalyticsPermissions.GetValueOrDefault((caller.Role, s.Id)) != AnalyticsServerPermissions.None).ToList()))
            : NotFound("User"));
        // A user with a role on an analytics server gets it with a token for that server.
        user.MapPost("/AnalyticsServerAuth", (HttpContext c, string serverId) =>
        {
            var caller = Caller(c, store);
            if (caller is null || !AnalyticsServerId.TryCreate(serverId, out var id) || !store.Locked(() => store.AnalyticsServers.Any(s => s.Id == id)))
                return NotFound($"Analytics server {serverId}");
            var role = store.Locked(() => store.AnalyticsPermissions.GetValueOrDefault((caller.Role, id)));
            return role == AnalyticsServerPermissions.None
                ? Error(StatusCodes.Status403Forbidden, $"{caller.Name} has no role on {serverId}")
                : Results.Json(new AnalyticsServerAuthenticationApi.AcquireAccessResult(id, role, tokens.Issue(caller.Id.ToString(), caller.Name, role.ToString())));
        });

        // Alarm event handling: a to-do list, and what operators did with an event.
        user.MapGet("/EventsHandlingConfig/toDoLists/{id:guid}", (Guid id) =>
            store.Locked(() => store.ToDoLists.GetValueOrDefault(new ToDoListId(id))) is { } list ? Results.Json(list) : NotFound($"To-do list {id}"));
        user.MapGet("/EventsHandlingHistory/{id:guid}", (Guid id) => store.Locked(() => store.Events.GetValueOrDefault(new HandlingEventId(id))) is { } @event
            ? Results.Json(new EventsHandlingHistoryApi.EventHistory(new HandlingEventId(id), store.Locked(() => @event.States
                .Select(s => new EventsHandlingHistoryApi.HistoryActionBase(s.Kind, s.TimeStamp, s.Operator, s.OperatorComment)).ToList())))
            : NotFound($"Event {id}"));

        // What the backup servers recorded for reserved channels: in a period, nearest to a time (one a channel), the days.
        user.MapGet("/ChannelsReserving/history", (string serverId, uint[] c, DateTime start, DateTime end) => store.GetReservingHistory(serverId, c)
            .Where(r => r.RangeOnReservedServer.Start < end && r.RangeOnReservedServer.End > start).ToList());
        user.MapGet("/ChannelsReserving/history/nearby", (string serverId, uint[] c, DateTime time) => store.GetReservingHistory(serverId, c)
            .GroupBy(r => r.ReservedChannel)
            .Select(g => g.MinBy(r => time < r.RangeOnReservedServer.Start ? r.RangeOnReservedServer.Start - time
                : time > r.RangeOnReservedServer.End ? time - r.RangeOnReservedServer.End : TimeSpan.Zero)!).ToList());
        user.MapGet("/ChannelsReserving/historyDays", (string serverId, uint[] c) => store.GetReservingHistory(serverId, c)
            .GroupBy(r => r.ReservedChannel)
            .Select(g => new DaysOfChannelHistory(g.Key, g.SelectMany(r => Enumerable.Range(0, (r.RangeOnReservedServer.End.Date - r.RangeOnReservedServer.Start.Date).Days + 1)
                .Select(i => r.RangeOnReservedServer.Start.Date.AddDays(i))).Distinct().Order().ToList())).ToList());

        // A video server's own user ids, named as the enterprise names them; ids it does not know are left out.
        admin.MapGet("/Users/NamesMatching", (string videoServerId, uint[] ids) => !VideoServerId.TryCreate(videoServerId, out var server)
            ? NotFound($"Video server {videoServerId}")
            : Results.Json(store.Locked(() => ids.Where(i => store.InternalUserIds.ContainsKey((server, i)))
                .ToDictionary(i => i, i => store.Users.First(u => u.Id == store.InternalUserIds[(server, i)]).Name))));

        user.MapGet("/EventsSubscription/client", (HttpContext c, int keepAliveInterval, Notifications notifications)
            => notifications.StreamAsync(c, keepAliveInterval));
    }
}
