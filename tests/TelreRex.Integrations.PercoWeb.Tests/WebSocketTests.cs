using Newtonsoft.Json.Linq;
using Xunit;

namespace TelreRex.Integrations.PercoWeb.Tests;

/// <summary>
/// The access-control server sends its verify requests over its socket, and the service answers
/// each with a verify_confirm that carries the user's id to allow and none to deny.
/// </summary>
public class WebSocketTests : ServiceTests
{
    [Fact]
    public async Task Verify_requests_of_bound_points_are_confirmed_over_the_socket()
    {
        Perco.DeviceWaitSeconds[10] = 5;
        Perco.Points.Add(new PercoWebServer.Server.VerifyPoint(2, "Без связки", 6, 11, 1));
        var person = await SendToAnalyticsAsync(AnalyticsUri, HttpMethod.Post, "api/face/addperson",
            new { lastname = "Иванов", firstname = "Иван", info = "7", photo = new byte[] { 1, 2, 3 } });
        await EventuallyAsync(() => Task.FromResult(Perco.IsOpened(5)));
        Assert.False(Perco.IsOpened(6));

        var allowed = Perco.RequestVerifyAsync(1, 7, "E:7", TimeSpan.FromSeconds(10));
        while (!allowed.IsCompleted)
        {
            Analytics.PublishEvent("analytics", new JObject
            {
                ["event"] = "FaceIdentified", ["id"] = Guid.NewGuid().ToString(), ["channel"] = 0, ["timestamp"] = DateTime.UtcNow,
                ["person"] = person!["id"]!.GetValue<string>()
            });
            await Task.WhenAny(allowed, Task.Delay(200));
        }
        var confirm = await allowed;
        Assert.Equal(("verify_confirm", 1u, 7u, "E:7"), (confirm["Cmd"]!.GetValue<string>(), confirm["PointID"]!.GetValue<uint>(),
            confirm["UserID"]!.GetValue<uint>(), confirm["Identifier"]!.GetValue<string>()));

        var denied = await Perco.RequestVerifyAsync(1, 8, "E:8", TimeSpan.FromSeconds(10));
        Assert.Null(denied["UserID"]);
    }
}
