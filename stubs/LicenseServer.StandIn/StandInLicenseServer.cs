// Stand-in for the licence server that LicenseServer (019) talks to: the hub /hubs/licenses, which
// refuses every licence, and the analytics licence presets over REST, kept in memory.
using System.Collections.Concurrent;
using LicenseServer.Domain;

namespace LicenseServer.StandIn;

public static class StandInLicenseServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSignalR();
        var app = builder.Build();

        app.MapHub<LicensesHub>("/" + LicenseHub.UriPath);

        var presets = new ConcurrentDictionary<Guid, AnalyticsServerLicensePreset>();
        var api = app.MapGroup("/api/presets/analytics");
        api.MapGet("/", () => presets.Values.ToList());
        api.MapGet("/{id:guid}", (Guid id) =>
            presets.TryGetValue(id, out var preset) ? Results.Ok(preset) : NotFound(id));
        api.MapPost("/", (AddAnalyticsServerLicensePresetRequest request) =>
        {
            var preset = new AnalyticsServerLicensePreset(Guid.NewGuid(), request.Name, request.License);
            presets[preset.Id] = preset;
            return preset;
        });
        api.MapPatch("/{id:guid}", (Guid id, UpdateAnalyticsServerLicensePresetRequest request) =>
        {
            if (!presets.TryGetValue(id, out var preset))
                return NotFound(id);

            preset = new AnalyticsServerLicensePreset(id, request.Name ?? preset.Name, Apply(preset.License, request.License));
            presets[id] = preset;
            return Results.Ok(preset);
        });
        api.MapDelete("/{id:guid}", (Guid id) => presets.TryRemove(id, out _) ? Results.NoContent() : NotFound(id));

        return app;
    }

    private static IResult NotFound(Guid id) => Results.Text($"Preset {id} not found", statusCode: StatusCodes.Status404NotFound);

    private static AnalyticsServerLicense Apply(AnalyticsServerLicense license, AnalyticsServerLicensePatch? patch) =>
        patch is null
            ? license
            : new AnalyticsServerLicense(patch.MaxChannels ?? license.MaxChannels,
                                         patch.MaxExternalChannels ?? license.MaxExternalChannels,
                                         patch.Modules ?? license.Modules,
                                         patch.Options ?? license.Options,
                                         patch.Operations ?? license.Operations);
}
