using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelreRex.Integrations.PercoWeb.Tests;

public class SynchronizationTests : ServiceTests
{
    [Fact]
    public async Task Staff_and_visitors_with_a_full_name_and_a_photo_are_copied_to_the_analytics_server()
    {
        Perco.Staff.AddRange(Enumerable.Range(1, 55).Select(id => new PercoWebServer.Server.User((uint)id, $"Сотрудник{id} Иван Иванович", [1, 2, (byte)id])));
        Perco.Staff.Add(new PercoWebServer.Server.User(60, "Безфамильный", [1, 2, 3]));
        Perco.Staff.Add(new PercoWebServer.Server.User(61, "Без Фотографии", null));
        Perco.Visitors.Add(new PercoWebServer.Server.User(70, "Гостев Пётр", [7, 0]));
        await LoginAsync();
        Assert.Equal("NoneSynchronization", await StateAsync());

        Assert.Equal(HttpStatusCode.NoContent, (await Client.PostAsync("api/v1/sync", null)).StatusCode);
        await EventuallyAsync(async () => await StateAsync() == "CompleteSynchronization");

        var persons = Analytics.Persons.ToDictionary(r => r["info"]!.Value<string>()!);
        Assert.Equal(Enumerable.Range(1, 55).Append(70).Select(r => r.ToString()).Order(), persons.Keys.Order());
        Assert.Equal(("Гостев", "Пётр"), (persons["70"]["lastname"]!.Value<string>(), persons["70"]["firstname"]!.Value<string>()));
        Assert.Equal([7, 0], persons["70"]["photo"]!.ToObject<byte[]>());

        Assert.Equal(HttpStatusCode.NoContent, (await Client.PostAsync("api/v1/sync", null)).StatusCode);
        await EventuallyAsync(async () => await StateAsync() == "CompleteSynchronization");
        Assert.Equal(56, Analytics.Persons.Count);
    }

    [Fact]
    public async Task Cancelling_needs_a_running_synchronization()
    {
        await LoginAsync();

        using var cancel = await Client.DeleteAsync("api/v1/sync");

        Assert.Equal(HttpStatusCode.BadRequest, cancel.StatusCode);
        Assert.Equal("NoneSynchronization", await StateAsync());
    }

    private async Task<string> StateAsync() => (await Client.GetFromJsonAsync<JsonObject>("api/v1/sync"))!["$type"]!.GetValue<string>();
}

/// <summary>
/// The service is set with a password that the access-control server refuses, so a
/// synchronization waits for a login that does not come.
/// </summary>
public class WaitingSynchronizationTests : ServiceTests
{
    protected override string ConfiguredPercoPassword => "refused";

    [Fact]
    public async Task A_running_synchronization_is_cancelled_and_not_started_twice()
    {
        await LoginAsync();
        Assert.Equal(HttpStatusCode.NoContent, (await Client.PostAsync("api/v1/sync", null)).StatusCode);

        Assert.Equal(HttpStatusCode.BadRequest, (await Client.PostAsync("api/v1/sync", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await Client.DeleteAsync("api/v1/sync")).StatusCode);
        await EventuallyAsync(async () => (await Client.GetFromJsonAsync<JsonObject>("api/v1/sync"))!["$type"]!.GetValue<string>() == "CanceledSynchronization");
    }
}
