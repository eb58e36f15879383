using System.Net;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.API;
using Xunit;
using static TelreRex.Enterprise.SDK.Models.LocalSecurityApi;
using static TelreRex.Enterprise.SDK.Models.PermissionsApi;
using static TelreRex.Enterprise.SDK.Tests.EnterpriseServiceHttpTests;
using Server = EnterpriseServer.EnterpriseServer;

namespace TelreRex.Enterprise.SDK.Tests;

/// <summary>
/// Administration jobs: users and what belongs to them, servers and what users may do on them.
/// </summary>
public sealed class ManagementTests
{
    [Fact]
    public async Task Users_groups_profiles_and_local_security_are_managed_and_reach_the_user()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        server.Store.AddUser("admin", "secret", isAdmin: true);
        using var admin = await LoginAsync(server, "admin", "secret");

        var group = await admin.UserGroupsApi.AddUserGroupAsync(new UserGroupsApi.AddUserGroupRequest("Operators", null), Ct);
        var groupId = new UserGroupId(group.Result.Id);
        byte[] profile = [1, 2, 3, 250];
        Assert.True((await admin.UsersProfilesApi.SaveProfileAsync("night", profile, Ct)).Success);
        Assert.Equal(["night"], (await admin.UsersProfilesApi.GetProfilesNamesAsync(Ct)).Result);
        var added = await admin.UsersApi.AddUserAsync(new UsersApi.AddUserRequest("ivan", "pw", groupId, "night"), Ct);
        var ivanId = new UserId(added.Result.Id);

        Assert.Equal(["Group:Operators", "User:admin"], (await admin.UsersApi.GetTreeItemsAsync(null, Ct)).Result.Select(i => $"{i.Type}:{i.Name}"));
        Assert.Equal(["User:ivan"], (await admin.UsersApi.GetTreeItemsAsync(groupId, Ct)).Result.Select(i => $"{i.Type}:{i.Name}"));
        Assert.Equal(["ivan"], (await admin.UsersApi.GetUsersByNameAsync("IVA", Ct)).Result.Select(i => i.Name));

        // Unset flags of an update keep their value.
        await admin.UsersApi.SetLocalSecurityAsync(ivanId, new LocalSecurityUpdateRequest(true, null, true, null, null), Ct);
        await admin.UsersApi.SetLocalSecurityAsync(ivanId, new LocalSecurityUpdateRequest(null, true, null, null, null), Ct);
        var expected = new LocalSecurity(true, true, true, false, false);
        Assert.Equal(expected, (await admin.UsersApi.GetLocalSecurityAsync(ivanId, Ct)).Result);

        // A group that holds a user stays until the user leaves it.
        var refused = await admin.UserGroupsApi.DeleteUserGroupAsync(groupId, Ct);
        Assert.Equal(HttpStatusCode.Conflict, refused.StatusCode);
        Assert.True((await admin.UsersApi.MoveUserToGroupAsync(ivanId, null, Ct)).Success);
        Assert.True((await admin.UserGroupsApi.DeleteUserGroupAsync(groupId, Ct)).Success);

        using var ivan = await LoginAsync(server, "ivan", "pw");
        Assert.Equal(expected, (await ivan.ClientSettingsApi.GetClientLocalSecurityAsync(Ct)).Result);
        Assert.Equal(profile, (await ivan.ClientSettingsApi.GetClientProfileAsync(Ct)).Result);
        Assert.Equal("ivan", (await ivan.ClientSettingsApi.GetUserDescription(Ct)).Result.UserName.Name);
        var forbidden = await ivan.UsersApi.GetUsersByNameAsync(null, Ct);
        Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
        Assert.Equal(["Доступ запрещен"], forbidden.Errors);

        Assert.True((await admin.UsersApi.DeleteAsync(ivanId, Ct)).Success);
        var gone = await Connect(server).AuthenticationApi.LoginAsync(new AuthenticationApi.Credentials("ivan", "pw"), new Reporter(), Ct);
        Assert.False(gone.Success);
    }

    [Fact]
    public async Task Servers_are_configured_and_users_get_audited_rights_and_reserved_channels()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        server.Store.AddUser("admin", "secret", isAdmin: true);
        var ivan = server.Store.AddUser("ivan", "pw");
        Assert.True(VideoServerId.TryCreate("vs-1", out var main));
        Assert.True(VideoServerId.TryCreate("vs-2", out var backup));
        server.Store.RequestVideoServer(main, new ServerAddress(new Uri("http://localhost:9001")), "Gate", ["Entrance", "Yard"]);
        server.Store.RequestVideoServer(backup, new ServerAddress(new Uri("http://localhost:9002")), "Reserve", ["Spare"]);
        using var admin = await LoginAsync(server, "admin", "secret");

        Assert.Equal(["vs-1", "vs-2"], (await admin.VideoServersApi.GetRequestsListAsync(Ct)).Result.Select(r => r.Id.ToString()));
        await admin.VideoServersApi.SetConfiguredAsync(main, new Core.ChangePasswordRequest("p1"), Ct);
        await admin.VideoServersApi.SetConfiguredAsync(backup, new Core.ChangePasswordRequest("p2"), Ct);
        Assert.Empty((await admin.VideoServersApi.GetRequestsListAsync(Ct)).Result);
        Assert.Equal(["Gate", "Reserve"], (await admin.VideoServersApi.GetConfiguredAsync(Ct)).Result.Select(s => s.Title));
        Assert.Equal(["Entrance", "Yard"], (await admin.VideoServersApi.GetChannelsListAsync(main, Ct)).Result.Select(c => c.Title));

        // Rights given to the user's role: read back whole, audited per channel, handed out on connecting.
        var rights = Permissions(true, false, true);
        server.Store.SetPermissions(ivan, main, rights);
        Assert.True((await admin.UsersApi.GetVideoServerPermissionsAsync(ivan.Id, main, Ct)).Result.Server.CanConnect);
        var audit = await admin.VideoServersPermissionAuditApi.GetAllAsync(ivan.Id, main, PermissionObjectType.Channel, 1, Ct);
        Assert.True(Assert.Single(audit.Result).Permissions.CanConnect);
        using var ivanHttp = await LoginAsync(server, "ivan", "pw");
        var approved = await ivanHttp.AcquireApproveApi.AcquireApprove(new AcquireApproveApi.Request(main, "session"), Ct);
        Assert.Equal(rights, approved.Result.Permissions);
        var refused = await ivanHttp.AcquireApproveApi.AcquireApprove(new AcquireApproveApi.Request(backup, "session"), Ct);
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);

        // Channels are reserved on backup servers; a backup server's own channels are not.
        Assert.True((await admin.ChannelsReservingApi.UpdateBackupVideoServersAsync([backup], Ct)).Success);
        Assert.Equal(["Reserve"], (await admin.ChannelsReservingApi.GetBackupServersAsync(Ct)).Result.Select(s => s.Title));
        await admin.ChannelsReservingApi.UpdateReservingChannelsDescriptionsAsync([new ChannelsReservingApi.ReservingChannelConfig(main, 1, 1)], Ct);
        var reserving = Assert.Single((await admin.ChannelsReservingApi.GetReservingChannelsDescriptionsAsync(Ct)).Result);
        Assert.Equal(("Gate", "Yard"), (reserving.ServerTitle, reserving.ChannelTitle));
        var wrong = await admin.ChannelsReservingApi.UpdateReservingChannelsDescriptionsAsync([new ChannelsReservingApi.ReservingChannelConfig(backup, 0, 1)], Ct);
        Assert.Equal(HttpStatusCode.Conflict, wrong.StatusCode);

        // An unknown NVR server is told so and waits among the requests until it is configured.
        var nvrId = new NvrServerId(Guid.NewGuid());
        using var nvr = Connect(server);
        var login = new AuthenticationApi.NvrLoginRequest(nvrId, "Archive", DateTime.UtcNow, "np", []);
        Assert.True((await nvr.AuthenticationApi.LoginAsNvrAsync(login, new Reporter(), Ct)).NotFound);
        Assert.Equal(["Archive"], (await admin.NvrServersApi.GetRequestsListAsync(Ct)).Result.Select(r => r.Title));
        await admin.NvrServersApi.SetConfiguredAsync(nvrId, new Core.ChangePasswordRequest("np"), Ct);
        Assert.True((await nvr.AuthenticationApi.LoginAsNvrAsync(login, new Reporter(), Ct)).Success);
        Assert.Equal(["Archive"], (await admin.NvrServersApi.GetConfiguredAsync(Ct)).Result.Select(r => r.Title));
    }
}
