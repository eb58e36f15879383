using System.Text.Json;
using TelreRex.Client.ViewModels;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.SDK.API;
using TelreRex.Enterprise.SDK.Models;
using Xunit;
using static TelreRex.Enterprise.SDK.Tests.EnterpriseServiceHttpTests;
using Server = EnterpriseServer.EnterpriseServer;

namespace TelreRex.Enterprise.SDK.Tests;

/// <summary>
/// What the server pushes: alarm events to handle, permission changes, the event stream, and the
/// trail of user actions.
/// </summary>
public sealed class NotificationsTests
{
    private static Func<Task<string?>> TokenOf(EnterpriseServiceHttp http)
        => () => Task.FromResult(http.TryGetCurrentToken(out var token) ? token : null);

    [Fact]
    public async Task Operators_capture_and_handle_alarm_events_on_the_events_hub()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        server.Store.AddUser("anna", "pw");
        server.Store.AddUser("boris", "pw");
        using var anna = await LoginAsync(server, "anna", "pw");
        using var boris = await LoginAsync(server, "boris", "pw");
        var errors = new List<string>();
        await using var annaHub = await EventsHandlingHub.CreateWithJWTAuthenticationAsync(anna.Address, TokenOf(anna), b => b, errors.Add, Ct);
        await using var borisHub = await EventsHandlingHub.CreateWithJWTAuthenticationAsync(boris.Address, TokenOf(boris), b => b, errors.Add, Ct);
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(Ct);
        var seen = new List<EventsHandlingHub.IEventBaseInfo>();
        var stream = Task.Run(async () =>
        {
            // A history of ten seconds: the states raised before the subscription is in place arrive too.
            await foreach (var item in annaHub.StreamEvents(100, stop.Token))
                lock (seen) seen.Add(item);
        });

        Assert.True(VideoServerId.TryCreate("vs-1", out var serverId));
        var trigger = new TriggerIdentity(new TriggerId(Guid.NewGuid()), "Fence");
        var id = server.Store.RaiseAlarmEvent(serverId, 2, "Yard", new AnalyticsEventKind("LineCrossedIn"), trigger, HandlingEventSeverity.Hi);
        var unhandled = Assert.Single((await borisHub.GetUnhandledEvents(DateTime.UtcNow.AddMinutes(-1), 10, Ct)).Result);
        Assert.Equal((serverId, 2u, HandlingEventSeverity.Hi), (unhandled.NewEventDescription.Source.ServerId, unhandled.NewEventDescription.Source.ChannelIndex, unhandled.NewEventDescription.Severity));

        Assert.True((await annaHub.CaptureEvent(id, Ct)).Success);
        // Held by anna: boris can neither capture nor close it.
        Assert.False((await borisHub.CaptureEvent(id, Ct)).Success);
        Assert.False((await borisHub.SetEventHandled(id, "done", Ct)).Success);
        Assert.True((await annaHub.SetEventProcessingStage(id, "on my way", Ct)).Success);
        Assert.True((await annaHub.SetEventHandled(id, "a cat", Ct)).Success);

        await WaitUntil(() => { lock (seen) return seen.Count == 4; }, TimeSpan.FromSeconds(10));
        Assert.IsType<EventsHandlingHub.NewEventDescription>(seen[0]);
        Assert.Equal("anna", Assert.IsType<EventsHandlingHub.CapturedEventNotification>(seen[1]).Operator.UserName.Name);
        Assert.IsType<EventsHandlingHub.ProcessingEventNotification>(seen[2]);
        Assert.Equal("a cat", Assert.IsType<EventsHandlingHub.HandledEventNotification>(seen[3]).OperatorComment);
        Assert.Empty((await borisHub.GetUnhandledEvents(DateTime.UtcNow.AddMinutes(-1), 10, Ct)).Result);
        Assert.Empty(errors);
        stop.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => stream);
    }

    [Fact]
    public async Task Permission_changes_reach_the_user_on_the_notifications_hub()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        var ivan = server.Store.AddUser("ivan", "pw");
        using var http = await LoginAsync(server, "ivan", "pw");
        await using var hub = await NotificationsHub.CreateWithJWTAuthenticationAsync(http.Address, TokenOf(http), b => b, _ => { }, Ct);
        var changes = new TaskCompletionSource<ServerPermissionsChangedEventArgs>();
        hub.VideoServerPermissionsChanged += args => changes.TrySetResult(args);

        Assert.True(VideoServerId.TryCreate("vs-1", out var serverId));
        var rights = Permissions(true, true);
        server.Store.SetPermissions(ivan, serverId, rights);

        var change = await changes.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(new ServerPermissionsChangedEventArgs(serverId, ivan.Role, rights), change);
    }

    [Fact]
    public async Task The_event_stream_carries_permission_changes_and_user_actions_are_audited()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        server.Store.AddUser("admin", "secret", isAdmin: true);
        var ivan = server.Store.AddUser("ivan", "pw");
        Assert.True(VideoServerId.TryCreate("vs-1", out var serverId));
        server.Store.RequestVideoServer(serverId, new ServerAddress(new Uri("http://localhost:9001")), "Gate", ["Entrance"]);
        using var admin = await LoginAsync(server, "admin", "secret");
        await admin.VideoServersApi.SetConfiguredAsync(serverId, new Core.ChangePasswordRequest("p1"), Ct);
        using var http = await LoginAsync(server, "ivan", "pw");

        var client = new ServerSentEventsClient(http, TimeSpan.FromMilliseconds(200));
        var received = new TaskCompletionSource<(string Name, string Data)>();
        client.NewEvent += (_, name, data, _, _) => received.TrySetResult((name, data));
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(Ct);
        var run = client.RunAsync(stop.Token);
        await WaitUntil(() => client.IsConnected, TimeSpan.FromSeconds(10));

        // Refused while ivan has no rights there, approved once he has.
        Assert.False((await http.AcquireApproveApi.AcquireApprove(new AcquireApproveApi.Request(serverId, "s"), Ct)).Success);
        server.Store.SetPermissions(ivan, serverId, Permissions(true));
        var (name, data) = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(ServerSentEventsClient.ServerPermissionsChangedEventName, name);
        var args = JsonSerializer.Deserialize<ServerPermissionsChangedEventArgs>(data, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        Assert.Equal((serverId, ivan.Role), (args!.ServerId, args.RoleId));
        Assert.True((await http.AcquireApproveApi.AcquireApprove(new AcquireApproveApi.Request(serverId, "s"), Ct)).Success);

        var all = await admin.UserActionsApi.GetEventsAsync(new UserActionsApi.GetEventsRequest(serverId, ivan.Id, null, null, null, null, []), Ct);
        Assert.Equal(["UserFailedToLoginAction", "UserLoggedInAction"], all.Result.Select(a => a.GetType().Name));
        var logins = await admin.UserActionsApi.GetEventsAsync(new UserActionsApi.GetEventsRequest(serverId, null, "ivan", null,
            DateTime.Now.AddMinutes(-1), null, [new UserActionsApi.UserLoggedInActionFilter()]), Ct);
        Assert.Equal("Gate", Assert.IsType<UserActionsApi.UserLoggedInAction>(Assert.Single(logins.Result)).ServerTitle);
        stop.Cancel();
        await run;
    }
}
