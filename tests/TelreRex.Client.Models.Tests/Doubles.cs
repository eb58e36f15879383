using System.Collections.ObjectModel;
using System.ComponentModel;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.Models.Tests;

/// <summary>
/// A server that refuses the first FailuresLeft connections with the report Failure makes, then
/// connects; it records the credentials and the time of every attempt.
/// </summary>
internal sealed class TestServer(string host) : IServer
{
    private readonly object _sync = new();
    private readonly List<(DateTime Time, string Login, string Password)> _attempts = new();
    private ServerState _state;

    public int FailuresLeft { get; set; }

    public Func<IConnectionReportFactory, IConnectionReport> Failure { get; set; } = factory => factory.CreateNotResponding();

    public IReadOnlyList<(DateTime Time, string Login, string Password)> Attempts
    {
        get
        {
            lock (_sync)
                return _attempts.ToList();
        }
    }

    public int Disconnects { get; private set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    public event EventHandler? Disconnected;

    public Marker Marker { get; } = Marker.ForServer("telrerex", host, 5000);

    public Marker UniqueMarker => Marker;

    public string Uuid => host;

    public string Name => host;

    public string Host => host;

    public uint Port => 5000;

    public DateTime Time => DateTime.Now;

    public Version Version { get; } = new(1, 0);

    public int DisksAmount => 0;

    public IServerArchive Archive => null!;

    public IServerAutomation Automation => null!;

    public IServerAnalytics Analytics => null!;

    public IReadOnlyList<IServerChannel> Channels { get; } = [];

    public ServerState ServerState
    {
        get => _state;
        private set
        {
            _state = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ServerState)));
        }
    }

    public IDiagnostic Diagnostic => null!;

    public IUserActionsLogger UserActionsLogger => null!;

    public Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken)
    {
        lock (_sync)
        {
            _attempts.Add((DateTime.UtcNow, info.Login, info.Password));
            if (FailuresLeft > 0)
            {
                FailuresLeft--;
                return Task.FromResult(Failure(info.ConnectionReportFactory));
            }
        }

        ServerState = ServerState.Connected;
        return Task.FromResult(info.ConnectionReportFactory.CreateSuccess());
    }

    public void Disconnect()
    {
        Disconnects++;
        ServerState = ServerState.Disconnected;
    }

    /// <summary>
    /// The connection breaks from the server's side.
    /// </summary>
    public void Drop()
    {
        ServerState = ServerState.Disconnected;
        Disconnected?.Invoke(this, EventArgs.Empty);
    }

    public bool CheckForDuplicates(IReadOnlyList<IServer> otherServers) => otherServers.Any(x => x.Marker == Marker);

    public void Dispose()
    {
    }
}

internal sealed class TestServerProvider : IServerProvider
{
    public ObservableCollection<IServer> List { get; } = new();

    public TestServerProvider(params IServer[] servers)
    {
        foreach (var server in servers)
            List.Add(server);
        Servers = new ReadOnlyObservableCollection<IServer>(List);
    }

    public ReadOnlyObservableCollection<IServer> Servers { get; }

    public IServer FindServer(Marker marker) => List.FirstOrDefault(x => x.Marker == marker)!;

    public IServer TryFindServer(IServerId serverId) => null!;

    public Task<IServer?>? TryAddServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken) => null;

    public IServer? RemoveServer(Marker server) => null;
}

internal sealed class TestUser(string login, string password) : ICurrentUser
{
    public string LoginName => login;

    public string Password => password;

    public UserId? UserId => null;
}

internal sealed class TestAlternativeUsers : IAlternativeUsersService
{
    private readonly Dictionary<Marker, ICurrentUser> _users = new();

    public ICurrentUser GetUser(Marker marker) => _users.TryGetValue(marker, out var user) ? user : null!;

    public void AddUser(Marker marker, string login, string password) => _users[marker] = new TestUser(login, password);
}

/// <summary>
/// Records what a connector reports, in order.
/// </summary>
internal sealed class TestReporter : IServerConnectorReporter
{
    private readonly List<string> _events = new();

    public IReadOnlyList<string> Events
    {
        get
        {
            lock (_events)
                return _events.ToList();
        }
    }

    public List<IConnectionReport> Failures { get; } = new();

    public void ServerConnected(IServer server) => Add("connected " + server.Host);

    public void ServerDisconnectedByUser(IServer server) => Add("disconnected by user " + server.Host);

    public void ServerDisconnectedByOtherReason(IServer server) => Add("dropped " + server.Host);

    public void ConnectionTimeout() => Add("timeout");

    public void UnexpectedConnectionError(Exception exception) => Add("error " + exception.Message);

    public void ServerFailedToConnect(IServer server, IConnectionReport report)
    {
        lock (_events)
            Failures.Add(report);
        Add("failed " + server.Host);
    }

    private void Add(string text)
    {
        lock (_events)
            _events.Add(text);
    }
}

/// <summary>
/// Retries after 10 ms, for tests that don't measure the back-off.
/// </summary>
internal sealed class QuickRetryPolicy : IRetryPolicy
{
    public IEnumerable<TimeSpan> ReconnectDelays
    {
        get
        {
            while (true)
                yield return TimeSpan.FromMilliseconds(10);
        }
    }
}

internal static class Wait
{
    public static async Task UntilAsync(Func<bool> condition, int timeoutMs = 10000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("The condition was not met in time.");
            await Task.Delay(10);
        }
    }
}
