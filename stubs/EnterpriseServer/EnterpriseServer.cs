// Stand-in for the enterprise server that TelreRex.Enterprise.SDK (001) is the client of: an ASP.NET
// Core host on 127.0.0.1 keeping users, groups, profiles, servers, permissions, reservations, user
// actions and alarm events in memory. It answers the REST routes, the two SignalR hubs and the
// server-sent-events stream that the SDK calls, and issues and checks real JWTs. It commands no
// video server: what a real server would learn from them (connection requests, channels, alarm
// events) is handed in by the methods of Store, as an administrator or a device would.
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authentication.Negotiate;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace EnterpriseServer;

public sealed class EnterpriseServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    private EnterpriseServer(WebApplication app, Store store, Uri address)
    {
        _app = app;
        Store = store;
        Address = address;
    }

    /// <summary>
    /// Base address, e.g. http://127.0.0.1:41234/
    /// </summary>
    public Uri Address { get; }

    public Store Store { get; }

    /// <summary>
    /// Starts on a free loopback port. Tokens live <paramref name="tokenLifetime"/>.
    /// </summary>
    public static async Task<EnterpriseServer> StartAsync(TimeSpan tokenLifetime, int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Logging.ClearProviders();

        var tokens = new Tokens(tokenLifetime);
        var store = new Store();
        builder.Services.AddSingleton(tokens);
        builder.Services.AddSingleton(store);
        builder.Services.AddSingleton<Notifications>();
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
        builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(o =>
        {
            o.MapInboundClaims = false;
            o.TokenValidationParameters = tokens.ValidationParameters;
            // SignalR's web sockets and server-sent events carry the token in the query.
            o.Events = new JwtBearerEvents
            {
                OnMessageReceived = context =>
                {
                    if (context.Request.Query.TryGetValue("access_token", out var token))
                        context.Token = token;
                    return Task.CompletedTask;
                }
            };
        }).AddNegotiate(); // the Windows user's sign-in (Auth/domainMember): Kerberos or NTLM
        builder.Services.AddAuthorizationBuilder()
            .AddPolicy(Tokens.AdminRole, p => p.RequireClaim(Tokens.RoleClaim, Tokens.AdminRole));
        builder.Services.AddSingleton<IUserIdProvider, SubjectUserIdProvider>();
        builder.Services.AddSignalR()
            .AddJsonProtocol(o => o.PayloadSerializerOptions.Converters.Add(new JsonStringEnumConverter()))
            .AddMessagePackProtocol();

        var app = builder.Build();
        app.UseAuthentication();
        app.UseAuthorization();
        RestRoutes.Map(app);
        app.MapHub<EventsHandlingHubServer>(TelreRex.Enterprise.SDK.API.EventsHandlingHub.UriPath);
        app.MapHub<NotificationsHubServer>(TelreRex.Enterprise.SDK.API.NotificationsHub.UriPath);

        store.Notify = app.Services.GetRequiredService<Notifications>().Publish;
        await app.StartAsync();
        var bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new EnterpriseServer(app, store, new Uri(bound + "/"));
    }

    public async ValueTask DisposeAsync()
    {
        using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
            await _app.StopAsync(timeout.Token);
        await _app.DisposeAsync();
    }

    private sealed class SubjectUserIdProvider : IUserIdProvider
    {
        public string? GetUserId(HubConnectionContext connection) => connection.User.FindFirst(Tokens.SubjectClaim)?.Value;
    }
}
