using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelreRex.Integrations.PercoWeb.Tests;

/// <summary>
/// The access-control server asks whether user 7 may pass point 1: the service waits, for the
/// device's wait time, on the camera of channel 0 to identify the person or read one of their
/// plates.
/// </summary>
public class VerificationTests : ServiceTests
{
    private static readonly object UserSevenAtPointOne = new { point_id = 1, user_id = 7, device_id = 10, direction = 1, event_type = 1 };

    [Fact]
    public async Task A_person_whom_the_camera_identifies_passes()
    {
        var person = await SendToAnalyticsAsync(AnalyticsUri, HttpMethod.Post, "api/face/addperson",
            new { lastname = "Иванов", firstname = "Иван", info = "7", photo = new byte[] { 1, 2, 3 } });

        var result = await VerifyWhileSeenAsync("person", new JObject { ["event"] = "FaceIdentified", ["person"] = person!["id"]!.GetValue<string>() });

        Assert.Equal("ok", result);
    }

    [Fact]
    public async Task A_car_whose_plate_the_camera_reads_passes()
    {
        Perco.Cars[7] = [new PercoWebServer.Server.Car(1, "A123BC77", "Lada")];

        var result = await VerifyWhileSeenAsync("car", new JObject { ["event"] = "LicensePlateRecognition", ["number"] = "A123BC77" });

        Assert.Equal("ok", result);
    }

    [Fact]
    public async Task Someone_else_in_front_of_the_camera_is_denied_when_the_wait_time_ends()
    {
        Perco.DeviceWaitSeconds[10] = 1;
        var other = await SendToAnalyticsAsync(AnalyticsUri, HttpMethod.Post, "api/face/addperson",
            new { lastname = "Петров", firstname = "Пётр", info = "8", photo = new byte[] { 1, 2, 3 } });

        var result = await VerifyWhileSeenAsync("person", new JObject { ["event"] = "FaceIdentified", ["person"] = other!["id"]!.GetValue<string>() });

        Assert.Equal("deny", result);
    }

    [Fact]
    public async Task A_point_without_a_binding_and_a_server_gone_are_denied()
    {
        using var unbound = await Client.PostAsJsonAsync("api/v1/perco/verification/person", new { point_id = 2, user_id = 7, device_id = 10, direction = 1, event_type = 1 });
        Assert.Equal("deny", (await unbound.Content.ReadFromJsonAsync<JsonObject>())!["result"]!.GetValue<string>());

        await Analytics.DisposeAsync();
        using var gone = await Client.PostAsJsonAsync("api/v1/perco/verification/person", UserSevenAtPointOne);
        Assert.Equal("deny", (await gone.Content.ReadFromJsonAsync<JsonObject>())!["result"]!.GetValue<string>());
    }

    /// <summary>
    /// Asks for a verification while the camera of channel 0 keeps sending the event, as it does
    /// while someone stands in front of it, and returns the answer.
    /// </summary>
    private async Task<string> VerifyWhileSeenAsync(string kind, JObject analyticsEvent)
    {
        var verification = Client.PostAsJsonAsync($"api/v1/perco/verification/{kind}", UserSevenAtPointOne);
        analyticsEvent["channel"] = 0;
        while (!verification.IsCompleted)
        {
            analyticsEvent["id"] = Guid.NewGuid().ToString();
            analyticsEvent["timestamp"] = DateTime.UtcNow;
            Analytics.PublishEvent("analytics", analyticsEvent);
            await Task.WhenAny(verification, Task.Delay(200));
        }
        using var response = await verification;
        return (await response.Content.ReadFromJsonAsync<JsonObject>())!["result"]!.GetValue<string>();
    }
}
