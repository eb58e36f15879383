using TelreRex.Configurator.SDK.Models;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Settings.Security;
using TelreRex.Tests;
using Xunit;

namespace TelreRex.Configurator.ViewModels.Tests;

/// <summary>
/// A server's users page: a user added shows its name, and removing it leaves no empty user; a
/// removal that fails reaches its caller.
/// </summary>
public class UsersTests
{
    [Fact]
    public async Task A_user_added_shows_its_name_and_its_removal_leaves_no_empty_user()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        using var users = new UsersManagement(server);

        users.AddUser(new NewUserSettings { Name = "operator", Password = "secret", AccessLevel = new AccessLevel(50) });
        await StandIn.WaitFor(() => users.Users.Count == 3);
        var added = Assert.Single(users.Users, u => u.Name == "operator");

        await added.RemoveUserAsync(StandIn.Timeout);
        await StandIn.WaitFor(() => server.Configuration.GetAllSettingsSnapShot().GetValueOrDefault("security.users") == "2");
        Assert.Equal(new[] { "guest", "root" }, users.Users.Select(u => u.Name).Order());
        Assert.Equal(new[] { "guest", "root" }, server.Security.Users.Select(u => u.Login).Order());
        await Assert.ThrowsAsync<UserNotFoundException>(() => added.RemoveUserAsync(StandIn.Timeout));
        server.Close();
    }
}
