using System;
using System.Threading;
using System.Threading.Tasks;
using AnalyticsServer;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using Xunit;

namespace TelreRex.Analytics.SDK.Tests;

/// <summary>
/// A stand-in server per test class, and a service logged in to it as the client plug-in does: a
/// JWT login with the user, then calls whose parameters carry no user.
/// </summary>
public abstract class ServerTests : IAsyncLifetime
{
    protected const string Login = "admin";
    protected const string Password = "secret";

    protected readonly Server Server = new(Login, Password);
    protected readonly CancellationToken Timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token;
    protected Uri BaseUri = null!;

    public async Task InitializeAsync() => BaseUri = await Server.StartAsync();

    public async Task DisposeAsync() => await Server.DisposeAsync();

    protected RequestParameters Parameters(IUser? user = null) =>
        new() { ServerAddress = BaseUri, Timeout = TimeSpan.FromSeconds(10), User = user ?? AnonymousUser.User };

    protected async Task<AnalyticServiceHttp> ConnectAsync()
    {
        var service = await AnalyticServiceHttp.CreateAsync(Parameters(), Timeout);
        await service.JwtAuthPostAsync(service.RequestParameters.With(p => p.User = new ServerUser(Login, Password)), Timeout);
        return service;
    }
}
