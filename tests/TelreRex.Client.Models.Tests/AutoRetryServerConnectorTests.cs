using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.Client.Models.Tests;

public class AutoRetryServerConnectorTests
{
    private static AutoRetryServerConnector Create(TestServer server, TestReporter reporter,
        Func<IServer, CancellationToken, Task<ServerConnectionInfo>>? connectionInfo = null) =>
        new(server, reporter, new QuickRetryPolicy(),
            connectionInfo ?? ((_, _) => Task.FromResult(new ServerConnectionInfo("operator", "secret", ConnectionReportFactory.Instance))));

    [Fact]
    public async Task PermanentFailure_EndsTheRetries()
    {
        var server = new TestServer("server") { FailuresLeft = 5, Failure = factory => factory.CreateInvalidCredential() };
        var reporter = new TestReporter();
        using var connector = Create(server, reporter);

        connector.StartConnecting();
        await Wait.UntilAsync(() => reporter.Failures.Count == 1);
        await Task.Delay(200);

        Assert.Single(server.Attempts);
        Assert.True(reporter.Failures[0].IsErrorPermanent);
    }

    [Fact]
    public async Task Dispose_StopsRetrying_AndDisconnectsTheServer()
    {
        var server = new TestServer("server") { FailuresLeft = int.MaxValue };
        var reporter = new TestReporter();
        var connector = Create(server, reporter);
        connector.StartConnecting();
        await Wait.UntilAsync(() => server.Attempts.Count > 3);

        connector.Dispose();
        var attempts = server.Attempts.Count;
        await Task.Delay(200);

        Assert.InRange(server.Attempts.Count, attempts, attempts + 1);
        Assert.Equal(1, server.Disconnects);
        Assert.Equal("disconnected by user server", reporter.Events.Last(x => x.StartsWith("disconnected")));
    }

    [Fact]
    public async Task DroppedServer_IsConnectedAgain()
    {
        var server = new TestServer("server");
        var reporter = new TestReporter();
        using var connector = Create(server, reporter);
        connector.StartConnecting();
        await Wait.UntilAsync(() => server.ServerState == ServerState.Connected);

        server.Drop();

        await Wait.UntilAsync(() => server.Attempts.Count == 2 && server.ServerState == ServerState.Connected);
        Assert.Equal(new[] { "connected server", "dropped server", "connected server" }, reporter.Events);
    }

    [Fact]
    public async Task MissingConnectionInfo_IsReportedAsAnUnknownError_AndRetried()
    {
        var server = new TestServer("server");
        var reporter = new TestReporter();
        var calls = 0;
        using var connector = Create(server, reporter, (_, _) => Task.FromResult(
            Interlocked.Increment(ref calls) == 1
                ? null!
                : new ServerConnectionInfo("operator", "secret", ConnectionReportFactory.Instance)));

        connector.StartConnecting();

        await Wait.UntilAsync(() => server.ServerState == ServerState.Connected);
        Assert.IsType<UnknownErrorReport>(Assert.Single(reporter.Failures));
        Assert.Single(server.Attempts);
    }
}
