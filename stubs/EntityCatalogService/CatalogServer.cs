// Stand-in for the entity catalog service, which is not part of this code: an in-memory catalog of
// persons, vehicles, groups, positions, divisions and metadata, served as snake_case JSON under
// /api/v1 on the address given, with change notifications on the SignalR hub
// /api/v1/notifications/hub. Errors are problem documents.
using System.Net.Http.Headers;
using TelreRex.EntityCatalog.SDK;

namespace EntityCatalogService;

public static class CatalogServer
{
    public const string HubPath = "/api/v1/notifications/hub";

    /// <summary>
    /// Builds the service on <paramref name="url" /> (port 0 takes a free port; app.Urls tells it after
    /// start). With an access token, every call must carry it as a bearer token.
    /// </summary>
    public static WebApplication Create(string url, string? accessToken = null)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        builder.Services.ConfigureHttpJsonOptions(options => EntityCatalogJson.Configure(options.SerializerOptions));
        builder.Services.AddSignalR().AddJsonProtocol(options => EntityCatalogJson.Configure(options.PayloadSerializerOptions));
        builder.Services.AddSingleton<CatalogStore>();

        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            try
            {
                await next();
            }
            catch (CatalogException e)
            {
                await Results.Problem(e.Message, statusCode: e.Status).ExecuteAsync(context);
            }
        });
        if (accessToken is not null)
        {
            app.Use((context, next) => IsAuthorized(context.Request, accessToken)
                ? next()
                : Results.Problem("A valid bearer token is required.", statusCode: StatusCodes.Status401Unauthorized).ExecuteAsync(context));
        }

        // One catalog call at a time, so the stores need no locks; the hub's long-lived connections
        // stay outside the gate.
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (context, next) =>
        {
            if (context.Request.Path.StartsWithSegments(HubPath))
            {
                await next();
                return;
            }

            await gate.WaitAsync(context.RequestAborted);
            try
            {
                await next();
            }
            finally
            {
                gate.Release();
            }
        });

        var api = app.MapGroup("/api/v1");
        app.MapHub<NotificationsHub>(HubPath);
        api.MapPersons();
        api.MapAutos();
        api.MapDirectories();
        api.MapMetadata();
        return app;
    }

    /// <summary>
    /// SignalR's WebSocket transport sends the token as the access_token query parameter.
    /// </summary>
    private static bool IsAuthorized(HttpRequest request, string accessToken)
    {
        var token = AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var header) && header.Scheme == "Bearer"
            ? header.Parameter
            : request.Query["access_token"].ToString();
        return token == accessToken;
    }
}
