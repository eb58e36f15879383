using System.Reflection;
using TelreRex.Client.SDK;
using TelreRex.Client.Services;
using Xunit;

namespace TelreRex.Client.Tests;

/// <summary>
/// Adding a server as the add-server dialog does: the factory of the marker's scheme makes it once,
/// and it is found again by a channel's marker until it is removed.
/// </summary>
public class ServerProviderTests
{
    [Fact]
    public async Task A_server_is_made_by_the_factory_of_its_scheme_once_and_found_by_its_markers()
    {
        var video = new TestFactory("telrerex", 2);
        var files = new TestFactory("file", 1);
        var provider = new ServerProvider(new ServersFactoryProvider([video, files]));
        var marker = Marker.ForServer("telrerex", "10.0.0.5", 7000);

        var server = await provider.TryAddServerAsync(marker, null!, CancellationToken.None)!;
        var again = await provider.TryAddServerAsync(marker, null!, CancellationToken.None)!;

        Assert.Same(server, again);
        Assert.Equal(1, video.Created);
        Assert.Equal(0, files.Created);
        Assert.Same(server, provider.FindServer(Marker.ForCamera(marker, 3)));
        Assert.Same(server, provider.RemoveServer(marker));
        Assert.Empty(provider.Servers);
    }

    [Fact]
    public void The_factories_are_listed_in_their_sort_order_and_an_unknown_scheme_makes_nothing()
    {
        var factories = new ServersFactoryProvider([new TestFactory("telrerex", 2), new TestFactory("file", 1)]);

        Assert.Equal(["file", "telrerex"], factories.Factories.Select(f => f.ServerType));
        Assert.Null(factories.TryCreateServerAsync(Marker.ForServer("nva", "host", 1), null!, CancellationToken.None));
    }

    [Fact]
    public async Task Finding_servers_finds_those_of_every_plugin_though_the_file_plugins_folder_is_missing()
    {
        var found = new List<string>();
        var provider = new ServerDiscoveryProvider([new TelreRex.FileServer.FileServerPlugin().CreateDiscovery(null!), new TestDiscovery()]);

        await provider.FindServersAsync((_, server) => found.Add(server.Name), CancellationToken.None);

        Assert.Equal(["video server"], found);
    }

    private sealed class TestDiscovery : IServerDiscovery
    {
        public event EventHandler<DiscoveredServer>? ServerDiscovered;

        public Task DiscoverAsync(TimeSpan discoveryTime, CancellationToken cancellationToken)
        {
            ServerDiscovered?.Invoke(this, new DiscoveredServer { Name = "video server" });
            return Task.CompletedTask;
        }
    }

    private sealed class TestFactory(string scheme, int sortOrder) : IServerFactory
    {
        public int Created { get; private set; }

        public string Scheme => scheme;

        public string UniqueScheme => scheme + "id";

        public int SortOrder => sortOrder;

        public string AddServerDescription => scheme;

        public string DefaultHost => "127.0.0.1";

        public ushort DefaultPort => 7000;

        public Task<IServer>? TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken)
        {
            Created++;
            return Task.FromResult(ServerProxy.Create(marker));
        }
    }

    /// <summary>
    /// A server that knows only its markers.
    /// </summary>
    public class ServerProxy : DispatchProxy
    {
        private Marker _marker = null!;

        public static IServer Create(Marker marker)
        {
            var server = Create<IServer, ServerProxy>();
            ((ServerProxy)(object)server)._marker = marker;
            return server;
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => targetMethod?.Name is "get_Marker" or "get_UniqueMarker" ? _marker : null;
    }
}
