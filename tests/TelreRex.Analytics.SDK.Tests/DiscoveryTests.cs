using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using AnalyticsServer;
using Xunit;

namespace TelreRex.Analytics.SDK.Tests;

public class DiscoveryTests : ServerTests
{
    [Fact]
    public async Task OnlyRootDevicesWithOurLocationAndModelAreReportedAsServers()
    {
        Server.Descriptions["telrerex.xml"] = SsdpDescriptionConstants.ModelName;
        Server.Descriptions["telrerex-camera.xml"] = "IP camera";
        Server.Descriptions["printer.xml"] = SsdpDescriptionConstants.ModelName;
        using var responder = new SsdpResponder(new (string, string, Uri)[]
        {
            ("upnp:rootdevice", "uuid:server::upnp:rootdevice", new Uri(BaseUri, "/discovery/telrerex.xml")),
            ("urn:schemas-upnp-org:device:Basic:1", "uuid:server::basic", new Uri(BaseUri, "/discovery/telrerex.xml")),
            ("upnp:rootdevice", "uuid:camera::upnp:rootdevice", new Uri(BaseUri, "/discovery/telrerex-camera.xml")),
            ("upnp:rootdevice", "uuid:printer::upnp:rootdevice", new Uri(BaseUri, "/discovery/printer.xml"))
        });
        var found = new ConcurrentQueue<DiscoveredServerInfo>();

        await new ServerDiscovery().FindAnalyticsServersAsync(found.Enqueue, Timeout);

        var server = Assert.Single(found);
        Assert.Equal((Server.ServerID, new Uri(BaseUri.GetLeftPart(UriPartial.Authority))), (server.ServerID, server.ServerUri));
    }
}
