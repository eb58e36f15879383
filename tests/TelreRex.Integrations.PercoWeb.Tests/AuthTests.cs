using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace TelreRex.Integrations.PercoWeb.Tests;

public class AuthTests : ServiceTests
{
    [Fact]
    public async Task The_administrator_logs_in_and_refreshes_the_token()
    {
        await LoginAsync();

        using var refreshed = await Client.PostAsync("api/v1/auth/refresh-token", null);
        Assert.Equal(HttpStatusCode.OK, refreshed.StatusCode);
        var bearer = await refreshed.Content.ReadFromJsonAsync<JsonObject>();
        Assert.True(bearer!["expiresDateTime"]!.GetValue<DateTime>() > DateTime.UtcNow);
        Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer["token"]!.GetValue<string>());
        Assert.Equal(HttpStatusCode.OK, (await Client.GetAsync("api/v1/settings")).StatusCode);
    }

    [Fact]
    public async Task A_wrong_password_and_a_missing_token_are_refused()
    {
        using var login = await Client.PostAsJsonAsync("api/v1/auth/login", new { login = AdminLogin, password = "wrong" });
        Assert.Equal(HttpStatusCode.Unauthorized, login.StatusCode);
        Assert.Contains(AdminLogin, (await login.Content.ReadFromJsonAsync<string[]>())!.Single());

        Assert.Equal(HttpStatusCode.Unauthorized, (await Client.PostAsync("api/v1/auth/refresh-token", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Client.GetAsync("api/v1/settings")).StatusCode);
    }
}
