// Stand-in for the HTTP object store that the export service uploads to: PUT /{folder} with a
// multipart body (the object in its "file" part, under its file name) and the upload's parameters as
// JSON in the X-OSA-Meta header stores the object in memory as {folder}/{file name} and answers with
// a JSON description of it; GET /{folder}/{file name} gives the object back.
using System.Collections.Concurrent;
using System.Text.Json;

namespace ObjectStore;

public static class ObjectStoreServer
{
    /// <summary>
    /// Builds the store on <paramref name="url" /> (port 0 takes a free port; app.Urls tells it after
    /// start).
    /// </summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var objects = new ConcurrentDictionary<string, byte[]>();

        app.MapPut("/{**folder}", async (string? folder, HttpRequest request) =>
        {
            if (!request.HasFormContentType || !request.Headers.TryGetValue("X-OSA-Meta", out var header))
                return Results.BadRequest("A multipart body and an X-OSA-Meta header are required.");

            var form = await request.ReadFormAsync(request.HttpContext.RequestAborted);
            if (form.Files.GetFile("file") is not { } file)
                return Results.BadRequest("The object goes in the \"file\" part.");

            var name = string.IsNullOrEmpty(folder) ? file.FileName : $"{folder}/{file.FileName}";
            using var content = new MemoryStream();
            await file.CopyToAsync(content, request.HttpContext.RequestAborted);
            objects[name] = content.ToArray();
            using var meta = JsonDocument.Parse(header.ToString());
            return Results.Ok(new { key = name, size = content.Length, meta = meta.RootElement.Clone() });
        }).DisableAntiforgery();

        app.MapGet("/{**name}", (string name) => objects.TryGetValue(name, out var data)
            ? Results.File(data, "application/octet-stream")
            : Results.NotFound());
        return app;
    }
}
