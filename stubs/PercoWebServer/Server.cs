// Stand-in for the access-control server that the integration service (045) talks to, not the
// server itself: its HTTP API and its WebSocket on 127.0.0.1 (on the port given or a free one),
// everything held in memory. A login with the user and password it was made with is answered with a
// token, which every other call must carry. It pages its staff and visitors, serves their photos as
// base64 data URLs, lists its verify points, users' cars and devices' wait times. On its socket
// ("ws") a client authenticates with that token and subscribes; RequestVerifyAsync then sends a
// verify event for a point whose template the client opened and returns the client's
// verify_confirm.
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace PercoWebServer;

public sealed class Server(string login, string password) : IAsyncDisposable
{
    public record User(uint Id, string Fio, byte[]? Photo);

    public record Car(uint Id, string Number, string Model);

    public record VerifyPoint(uint Id, string Name, uint TemplateId, uint ReaderDeviceId, int ReaderDirection);

    private readonly ConcurrentDictionary<string, bool> _tokens = new();
    private readonly ConcurrentDictionary<uint, TaskCompletionSource<JsonObject>> _confirms = new();
    private readonly List<(WebSocket Socket, HashSet<uint> Templates)> _sockets = [];
    private WebApplication? _app;
    private uint _queries;

    public List<User> Staff { get; } = [];
    public List<User> Visitors { get; } = [];
    public Dictionary<uint, List<Car>> Cars { get; } = [];
    public List<VerifyPoint> Points { get; } = [];
    public Dictionary<uint, int> DeviceWaitSeconds { get; } = [];

    /// <summary>
    /// Starts on the port given, or on a free one.
    /// </summary>
    public async Task<Uri> StartAsync(int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
        _app = builder.Build();
        _app.UseWebSockets();
        _app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            var header = context.Request.Headers.Authorization.ToString();
            if (!path.StartsWith("/api/") || path == "/api/system/auth" || header.StartsWith("Bearer ") && _tokens.ContainsKey(header[7..]))
                await next(context);
            else
                await Results.Json(new { error = "Требуется авторизация" }, statusCode: 401).ExecuteAsync(context);
        });
        _app.MapPost("/api/system/auth", (JsonObject credentials) =>
        {
            if (credentials["login"]?.GetValue<string>() != login || credentials["password"]?.GetValue<string>() != password)
                return Results.Json(new { error = "Неверный логин или пароль" }, statusCode: 401);
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = true;
            return Results.Json(new { token });
        });
        _app.MapGet("/api/users/staff/table", (int rows, int page) => Table(Staff, rows, page));
        _app.MapGet("/api/users/visitor/table", (int rows, int page) => Table(Visitors, rows, page));
        _app.MapGet("/api/users/operators/permissions", () =>
            Results.Json(new JsonObject { ["Users.Staff.List.GET"] = new JsonObject(), ["Users.Visitor.List.GET"] = new JsonObject() }));
        _app.MapGet("/api/users/{id}/image", (uint id, uint field_id) =>
        {
            var user = Staff.Concat(Visitors).FirstOrDefault(r => r.Id == id && r.Photo != null);
            return user == null || field_id != id
                ? Results.Json(new { error = $"Нет фотографии пользователя {id}" }, statusCode: 404)
                : Results.Json(new { photo = "data:image/jpeg;base64," + Convert.ToBase64String(user.Photo!) });
        });
        _app.MapGet("/api/users/car/{id}", (uint id) => Results.Json(
            (Cars.TryGetValue(id, out var cars) ? cars : []).Select(r => new { id = r.Id, number = r.Number, model = r.Model })));
        _app.MapGet("/api/verify/points/list", () => Results.Json(Points.Select(r => new
        {
            id = r.Id, name = r.Name, verify_template_id = r.TemplateId, reader_device_id = r.ReaderDeviceId, reader_direction = r.ReaderDirection
        })));
        _app.MapGet("/api/devices/{id}/schema", (uint id) => DeviceWaitSeconds.TryGetValue(id, out var seconds)
            ? Results.Json(new { data = new { direction_1 = new { verification = new { soft = new { wait_time = new { input = seconds.ToString(), selector = 1 } } } } } })
            : Results.Json(new { error = $"Нет устройства {id}" }, statusCode: 404));
        _app.Map("/ws", SocketAsync);
        await _app.StartAsync();
        return new Uri(_app.Urls.First() + "/");
    }

    /// <summary>
    /// One page of users; "total" is the number of pages.
    /// </summary>
    private static IResult Table(List<User> users, int rows, int page) => Results.Json(new
    {
        page,
        records = users.Count,
        rows = users.Skip((page - 1) * rows).Take(rows).Select(r => new { id = r.Id, fio = r.Fio, photo = r.Photo == null ? "" : $"/api/users/{r.Id}/photo/{r.Id}" }),
        total = (users.Count + rows - 1) / rows
    });

    private async Task SocketAsync(HttpContext context)
    {
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = 400;
            return;
        }
        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        var auth = await ReceiveAsync(socket, context.RequestAborted);
        if (auth?["to"]?.GetValue<string>() != "auth" || !_tokens.ContainsKey(auth["message"]?["token"]?.GetValue<string>() ?? ""))
        {
            await SendAsync(socket, new JsonObject { ["from"] = "auth", ["code"] = 401, ["error"] = "Неверный токен" });
            await socket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "Unauthorized", context.RequestAborted);
            return;
        }
        await SendAsync(socket, new JsonObject { ["from"] = "auth", ["code"] = 200 });
        var entry = (Socket: socket, Templates: new HashSet<uint>());
        lock (_sockets)
            _sockets.Add(entry);
        // Ends with the server too, so that stopping it does not wait for its clients to close.
        using var aborted = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, _app!.Lifetime.ApplicationStopping);
        try
        {
            while (await ReceiveAsync(socket, aborted.Token) is { } message)
            {
                var command = message["message"]?["Cmd"]?.GetValue<string>();
                if (command == "verify_open")
                    lock (_sockets)
                        entry.Templates.Add(message["message"]!["TemplateID"]!.GetValue<uint>());
                else if (command == "verify_confirm" && _confirms.TryRemove(message["message"]!["QueryID"]!.GetValue<uint>(), out var confirm))
                    confirm.TrySetResult((JsonObject)message["message"]!);
            }
        }
        catch (Exception e) when (e is OperationCanceledException or WebSocketException)
        {
        }
        finally
        {
            lock (_sockets)
                _sockets.Remove(entry);
        }
    }

    /// <summary>
    /// Asks the client that opened the point's template to verify the user there, as a reader does
    /// when a card is shown, and returns its verify_confirm.
    /// </summary>
    public async Task<JsonObject> RequestVerifyAsync(uint pointId, uint userId, string cardNumber, TimeSpan timeout)
    {
        var point = Points.First(r => r.Id == pointId);
        WebSocket socket;
        lock (_sockets)
            socket = _sockets.First(r => r.Templates.Contains(point.TemplateId)).Socket;
        var queryId = Interlocked.Increment(ref _queries);
        var confirm = _confirms[queryId] = new TaskCompletionSource<JsonObject>(TaskCreationOptions.RunContinuationsAsynchronously);
        await SendAsync(socket, new JsonObject
        {
            ["from"] = "ws_sysserver",
            ["message"] = new JsonObject
            {
                ["event"] = 4, ["data"] = 3, ["status"] = "event", ["Type"] = 1, ["PointID"] = pointId, ["QueryID"] = queryId,
                ["QueryCode"] = queryId + 1000, ["OperatorID"] = 0, ["UserID"] = userId, ["CardNumber"] = cardNumber, ["identType"] = 1,
                ["date"] = DateTime.Now.ToString("dd.MM.yy HH:mm"), ["eventType"] = 1, ["text"] = "VERIFY_2", ["verifyTimeout"] = 0,
                ["isViolation"] = false, ["isVideo"] = 1, ["isAutoConfirm"] = 0, ["CarNumber"] = ""
            }
        });
        return await confirm.Task.WaitAsync(timeout);
    }

    /// <summary>
    /// Completes once the server is stopped (Ctrl+C, SIGTERM).
    /// </summary>
    public Task WaitForShutdownAsync() => _app!.WaitForShutdownAsync();

    /// <summary>
    /// Whether a client has opened verification on the template.
    /// </summary>
    public bool IsOpened(uint templateId)
    {
        lock (_sockets)
            return _sockets.Any(r => r.Templates.Contains(templateId));
    }

    private static async Task SendAsync(WebSocket socket, JsonObject message) =>
        await socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);

    private static async Task<JsonObject?> ReceiveAsync(WebSocket socket, CancellationToken cancellationToken)
    {
        using var message = new MemoryStream();
        var buffer = new byte[16 * 1024];
        WebSocketReceiveResult result;
        do
        {
            result = await socket.ReceiveAsync(buffer, cancellationToken);
            if (result.MessageType == WebSocketMessageType.Close)
                return null;
            message.Write(buffer, 0, result.Count);
        } while (!result.EndOfMessage);
        return JsonNode.Parse(message.ToArray()) as JsonObject;
    }

    public async ValueTask DisposeAsync()
    {
        if (_app != null)
            await _app.DisposeAsync();
    }
}
