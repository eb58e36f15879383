using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.Client.Models.Tests;

/// <summary>
/// The servers of the provider are kept connected by ServersManager with the connectors that
/// DefaultServerConnectorFactory makes, as the client joins them.
/// </summary>
public class ServersManagerTests
{
    private static ServersManager Create(TestServerProvider provider, TestReporter reporter, TestAlternativeUsers? users = null) =>
        new(provider, new DefaultServerConnectorFactory(new TestUser("operator", "secret"), users ?? new TestAlternativeUsers(), reporter));

    [Fact]
    public async Task Start_ConnectsEveryServer_RetryingAFailingOneAfterOneAndAnotherSecond()
    {
        var failing = new TestServer("failing") { FailuresLeft = 2 };
        var working = new TestServer("working");
        var reporter = new TestReporter();
        using var manager = Create(new TestServerProvider(failing, working), reporter);

        manager.Start();

        await Wait.UntilAsync(() => failing.ServerState == ServerState.Connected);
        Assert.Equal(ServerState.Connected, working.ServerState);
        Assert.Single(working.Attempts);
        var attempts = failing.Attempts;
        Assert.Equal(3, attempts.Count);
        // Fibonacci back-off: the first retry after 1 s, the second after 1 s more.
        Assert.InRange((attempts[1].Time - attempts[0].Time).TotalSeconds, 0.9, 1.9);
        Assert.InRange((attempts[2].Time - attempts[1].Time).TotalSeconds, 0.9, 1.9);
        Assert.Equal(new[] { "failed failing", "failed failing", "connected failing" },
            reporter.Events.Where(x => x.EndsWith("failing")));
    }

    [Fact]
    public async Task Start_LogsInWithTheAlternativeUserOfTheServer_AndTheCurrentUserElsewhere()
    {
        var withOwnUser = new TestServer("own");
        var other = new TestServer("other");
        var users = new TestAlternativeUsers();
        users.AddUser(withOwnUser.Marker, "guard", "guard-password");
        using var manager = Create(new TestServerProvider(withOwnUser, other), new TestReporter(), users);

        manager.Start();

        await Wait.UntilAsync(() => withOwnUser.Attempts.Count == 1 && other.Attempts.Count == 1);
        Assert.Equal(("guard", "guard-password"), (withOwnUser.Attempts[0].Login, withOwnUser.Attempts[0].Password));
        Assert.Equal(("operator", "secret"), (other.Attempts[0].Login, other.Attempts[0].Password));
    }

    [Fact]
    public async Task ServersAddedAfterStart_AreConnected_AndRemovedOrReplacedOnes_Disconnected()
    {
        var first = new TestServer("first");
        var provider = new TestServerProvider(first);
        var reporter = new TestReporter();
        using var manager = Create(provider, reporter);
        manager.Start();
        await Wait.UntilAsync(() => first.ServerState == ServerState.Connected);

        var added = new TestServer("added");
        provider.List.Add(added);
        await Wait.UntilAsync(() => added.ServerState == ServerState.Connected);
        provider.List.Remove(first);

        Assert.Equal(ServerState.Disconnected, first.ServerState);
        Assert.Contains("disconnected by user first", reporter.Events);
        Assert.Equal(ServerState.Connected, added.ServerState);

        var replacement = new TestServer("replacement");
        provider.List[0] = replacement;

        await Wait.UntilAsync(() => replacement.ServerState == ServerState.Connected);
        Assert.Equal(ServerState.Disconnected, added.ServerState);
        Assert.Contains("disconnected by user added", reporter.Events);
    }
}
