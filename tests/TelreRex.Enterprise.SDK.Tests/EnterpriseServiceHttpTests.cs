using System.Net;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.SDK.API;
using Xunit;
using Server = EnterpriseServer.EnterpriseServer;

namespace TelreRex.Enterprise.SDK.Tests;

/// <summary>
/// Jobs of the enterprise SDK, each driven through <see cref="EnterpriseServiceHttp"/> against the
/// stand-in server (stubs/EnterpriseServer) on a free loopback port.
/// </summary>
public sealed class EnterpriseServiceHttpTests
{
    internal static readonly CancellationToken Ct = new CancellationTokenSource(TimeSpan.FromSeconds(60)).Token;

    internal sealed class Reporter : AuthenticationApi.IReporter
    {
        public List<Exception> Errors { get; } = [];
        public void ParseTokenError(Exception exception) => Errors.Add(exception);
        public void RefreshTokenError(Exception exception) => Errors.Add(exception);
    }

    internal static EnterpriseServiceHttp Connect(Server server)
    {
        Assert.True(EnterpriseServiceHttp.TryCreateWithJWTAuthentication(server.Address, NullLogger.Instance, out var http));
        return http;
    }

    internal static async Task<EnterpriseServiceHttp> LoginAsync(Server server, string login, string password)
    {
        var http = Connect(server);
        var result = await http.AuthenticationApi.LoginAsync(new AuthenticationApi.Credentials(login, password), new Reporter(), Ct);
        Assert.True(result.Success, string.Join("; ", result.Errors ?? []));
        return http;
    }

    internal static async Task WaitUntil(Func<bool> condition, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            await Task.Delay(50);
        }
    }

    internal static ServerPermissions Permissions(bool canConnect, params bool[] channelsConnect)
    {
        var none = new Permissions(false, false, false, false);
        return new ServerPermissions(new Permissions(canConnect, false, false, false), none,
            channelsConnect.Select(c => new ChannelPermissions(c, false, c, false, none)).ToList(), AccessLevel.ZeroLevel, 0);
    }

    [Fact]
    public async Task Login_gets_a_token_and_refreshes_it_before_it_expires()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromSeconds(3));
        server.Store.AddUser("admin", "secret", isAdmin: true);
        using var http = await LoginAsync(server, "admin", "secret");
        Assert.True(http.TryGetCurrentToken(out var first));

        // The SDK refreshes after two thirds of the token's life; the old token then expires.
        await WaitUntil(() => http.TryGetCurrentToken(out var token) && token != first, TimeSpan.FromSeconds(6));
        await Task.Delay(TimeSpan.FromSeconds(2));
        using var raw = new HttpClient();
        raw.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", first);
        Assert.Equal(HttpStatusCode.Unauthorized, (await raw.GetAsync(new Uri(server.Address, "api/status/time"), Ct)).StatusCode);

        var time = await http.StatusApi.GetTime(Ct);
        Assert.True(time.Success);
        Assert.True(Math.Abs((time.Result - DateTime.Now).TotalMinutes) < 1);
    }

    [Fact]
    public async Task A_wrong_password_and_a_call_without_login_are_refused_with_the_server_message()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        server.Store.AddUser("admin", "secret", isAdmin: true);
        using var http = Connect(server);

        var login = await http.AuthenticationApi.LoginAsync(new AuthenticationApi.Credentials("admin", "wrong"), new Reporter(), Ct);
        Assert.False(login.Success);
        Assert.Equal(HttpStatusCode.Unauthorized, login.StatusCode);
        Assert.Equal(["Wrong login or password"], login.Errors);
        Assert.False(http.TryGetCurrentToken(out _));

        // A 401 without a body gives the SDK's own message.
        var time = await http.StatusApi.GetTime(Ct);
        Assert.False(time.Success);
        Assert.Equal(["Необходима аутентификация"], time.Errors);
    }

    /// <summary>
    /// Signs in, then puts a new server on the same port: it signs with a new key, so it refuses the
    /// token that the SDK holds.
    /// </summary>
    private static async Task<(EnterpriseServiceHttp Http, Server Server, string Token)> LoginToARestartedServerAsync()
    {
        var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        server.Store.AddUser("admin", "secret", isAdmin: true);
        var http = await LoginAsync(server, "admin", "secret");
        Assert.True(http.TryGetCurrentToken(out var token));
        await server.DisposeAsync();
        server = await Server.StartAsync(TimeSpan.FromMinutes(5), server.Address.Port);
        server.Store.AddUser("admin", "secret", isAdmin: true);
        return (http, server, token);
    }

    [Fact]
    public async Task A_call_refused_with_401_makes_the_SDK_sign_in_again()
    {
        var (http, server, first) = await LoginToARestartedServerAsync();
        await using (server)
        using (http)
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await http.StatusApi.GetTime(CancellationToken.None)).StatusCode);

            await WaitUntil(() => http.TryGetCurrentToken(out var token) && token != first, TimeSpan.FromSeconds(20));
            Assert.True((await http.StatusApi.GetTime(CancellationToken.None)).Success);
        }
    }

    [Fact]
    public async Task Streams_refused_with_401_fail_with_the_status_each_time()
    {
        var (http, server, _) = await LoginToARestartedServerAsync();
        await using (server)
        using (http)
        {
            for (var i = 0; i < 3; i++)
            {
                var error = await Assert.ThrowsAsync<HttpRequestException>(() => http.EventsSubscriptionApi.StreamForClientAsync(10, CancellationToken.None));
                Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
            }
        }
    }

    [Fact]
    public async Task Calls_fail_with_a_connection_error_once_the_server_is_gone()
    {
        var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        server.Store.AddUser("admin", "secret", isAdmin: true);
        using var http = await LoginAsync(server, "admin", "secret");
        var events = new ServerSentEventsClient(http, TimeSpan.FromMilliseconds(200));
        var states = new List<bool>();
        events.IsConnectedChanged += (_, connected) => { lock (states) states.Add(connected); };
        using var stop = new CancellationTokenSource();
        var run = events.RunAsync(stop.Token);
        await WaitUntil(() => events.IsConnected, TimeSpan.FromSeconds(10));

        await server.DisposeAsync();

        await WaitUntil(() => !events.IsConnected, TimeSpan.FromSeconds(10));
        Assert.Equal([true, false], states.Take(2));
        var result = await http.UsersProfilesApi.GetProfilesNamesAsync(Ct);
        Assert.False(result.Success);
        Assert.Null(result.StatusCode);
        Assert.Single(result.Errors);
        Assert.StartsWith("Ошибка {0} #10022", result.Errors[0]);
        stop.Cancel();
        await run;
    }
}
