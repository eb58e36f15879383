using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.Client.Tests;

public class PluginLoaderTests
{
    [Fact]
    public void The_server_plugins_of_the_program_folder_are_found_once_each_and_created()
    {
        var loader = new PluginLoader();

        loader.Load();

        var plugin = Assert.Single(loader.ServerPlugins, t => t == typeof(TestServerPlugin));
        Assert.Equal("test", PluginLoader.GetExport(plugin).Scheme);
    }
}

public sealed class TestServerPlugin : IServerPlugin
{
    public string Scheme => "test";

    public string UniqueScheme => "testid";

    public IServerDiscovery CreateDiscovery(IServiceProvider serviceProvider) => throw new NotSupportedException();

    public IServerFactory CreateFactory(IServiceProvider serviceProvider) => throw new NotSupportedException();
}
