// Stand-in for the analytics server that TelreRex.Analytics.SDK talks to, not the server itself: its
// HTTP API on 127.0.0.1 with a free port (or at the URL its start is given), everything held in
// memory. Logins are checked against the users of its access settings and answered with tokens;
// channels, storage, access, integrations, cars, persons and their groups, parkings (searched by car park, number, country and entry time) and parking groups,
// codes and code groups, and the code, gesture and class-counting alarm rules are stored as the client
// sends them, Kafka settings once one of their brokers answers; a database connection is checked by
// connecting to it; the face-template migration runs over the persons stored; searches filter the
// events it was given by time and count, and its reports are worked out from them; its event stream,
// detector-test and settings websockets push what it is told to publish; it serves UPnP descriptions
// for discovery. No analytics runs here.
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AnalyticsServer;

public sealed class Server : IAsyncDisposable
{
    public const string Boundary = "telrerexboundary";

    private readonly object _sync = new();
    private readonly ConcurrentDictionary<string, string> _tokens = new();
    private readonly SortedDictionary<int, JObject> _channels = new();
    private readonly Dictionary<string, List<JObject>> _events = new();
    private readonly Dictionary<string, JObject> _cars = new();
    private readonly Dictionary<string, JObject> _persons = new();
    private readonly List<JObject> _activeParkings = new();
    private readonly List<JObject> _parkingEvents = new();
    private readonly List<Channel<byte[]>> _streams = new();
    private readonly List<(int Channel, Channel<(string Json, byte[] Image)> Frames)> _detectorTests = new();
    private readonly List<Channel<string>> _settingsSockets = new();
    private readonly DateTime _started = DateTime.UtcNow;
    private JObject _access;
    private JObject _storage = new();
    private JObject _kafka = JObject.FromObject(new { IsEnabled = false, Url = "", Topic = "" });
    private readonly Dictionary<string, JToken> _integrations = new()
    {
        ["/api/integrations/"] = JObject.FromObject(new { IsEnabled = false }),
        ["/api/integrations/licenseServer"] = new JObject { ["Url"] = null, ["Password"] = null },
        ["/api/integrations/alprCorelicenseServer"] = JObject.FromObject(new { Host = "", Port = 0 })
    };
    private readonly Dictionary<string, JObject> _channelsGroups = new();
    private readonly Dictionary<string, JObject> _codes = new();
    private readonly Dictionary<string, JObject> _codesGroups = new();
    private readonly HashSet<(string Code, string Group)> _codeMembers = new();
    private readonly Dictionary<string, JObject> _parkingGroups = new();
    private JArray _personGroups = new();
    private readonly JObject _migration = new()
    {
        ["id"] = "face-method-template-migration", ["status"] = "NotStarted", ["is_available"] = true,
        ["description"] = "Face templates rebuilt from the persons' photos by the new method", ["progress"] = 0,
        ["total_count"] = 0, ["success_count"] = 0, ["failed_count"] = 0, ["failed_objects"] = new JArray()
    };
    private CancellationTokenSource? _migrationRun;
    private WebApplication? _app;
    private CancellationTokenSource _streamCuts = new();

    public Server(string login, string password)
    {
        _access = JObject.FromObject(new { Admins = new Dictionary<string, string> { [login] = password }, OperatorsDb = new { }, Operators = new { }, Users = new { } });
    }

    public string Name { get; private set; } = "Stand-in analytics server";
    public string ServerID { get; init; } = Guid.NewGuid().ToString();
    public string ApiVersion { get; init; } = "2.13.0";
    public int Restarts { get; private set; }
    public List<int> MacrosRun { get; } = new();

    /// <summary>
    /// Persons a face-template migration can take: this long for each.
    /// </summary>
    public TimeSpan MigrationStep { get; init; } = TimeSpan.FromSeconds(1);

    /// <summary>
    /// Persons the face base can hold (api/face/license).
    /// </summary>
    public int MaxPersons { get; init; } = 1000;

    /// <summary>
    /// UPnP descriptions served under /discovery/, by file name: the model name each one reports.
    /// </summary>
    public ConcurrentDictionary<string, string> Descriptions { get; } = new();

    /// <summary>
    /// Listens at the given address (http://host:port), by default on 127.0.0.1 at a free port.
    /// </summary>
    public async Task<Uri> StartAsync(string? url = null)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        if (url == null)
            builder.WebHost.UseKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0));
        else
            builder.WebHost.UseUrls(url);
        _app = builder.Build();
        _app.UseWebSockets();
        _app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "";
            bool open = !path.StartsWith("/api/") || path == "/api/auth" || path == "/api/server" && HttpMethods.IsGet(context.Request.Method);
            if (open || UserOf(context.Request.Headers.Authorization.ToString()) != null)
            {
                await next(context);
                return;
            }
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        });
        MapAuth(_app);
        MapServer(_app);
        MapChannels(_app);
        MapStores(_app);
        MapRules(_app);
        MapAreas(_app);
        MapFaceBase(_app);
        MapMigrations(_app);
        MapReports(_app);
        MapStreams(_app);
        _app.MapGet("/discovery/{file}", (string file) => Descriptions.TryGetValue(file, out var model)
            ? Results.Text(Description(model), "text/xml")
            : Results.NotFound());
        await _app.StartAsync();
        return new Uri(_app.Urls.First());
    }

    /// <summary>
    /// Stores an event the server "detected" in one of its event stores: events, qr or wagons, or a
    /// face appearance (its marker, start, end and recognised person) in faces.
    /// </summary>
    public void AddEvent(string store, JObject ev)
    {
        lock (_sync)
        {
            if (!_events.TryGetValue(store, out var list))
                _events[store] = list = new List<JObject>();
            list.Add(ev);
        }
    }

    /// <summary>
    /// Sends one part to every open event stream: a JSON event with its x-event-type, or an image
    /// with the ids of the event images it carries.
    /// </summary>
    public void Publish(string contentType, byte[] body, params (string Name, string Value)[] headers)
    {
        var head = new StringBuilder($"--{Boundary}\r\nContent-Type: {contentType}\r\nContent-Length: {body.Length}\r\n");
        foreach (var (name, value) in headers)
            head.Append($"{name}: {value}\r\n");
        head.Append("\r\n");
        byte[] tail = contentType == "application/json" ? "\r\n"u8.ToArray() : Array.Empty<byte>();
        byte[] part = [.. Encoding.UTF8.GetBytes(head.ToString()), .. body, .. tail];
        lock (_sync)
            foreach (var stream in _streams)
                stream.Writer.TryWrite(part);
    }

    public void PublishEvent(string eventType, JObject ev) =>
        Publish("application/json", Encoding.UTF8.GetBytes(ev.ToString(Formatting.None)), ("x-event-type", eventType));

    /// <summary>
    /// Breaks every open event stream off, as a server that goes down does.
    /// </summary>
    public void CutStreams()
    {
        var cuts = Interlocked.Exchange(ref _streamCuts, new CancellationTokenSource());
        cuts.Cancel();
    }

    /// <summary>
    /// Sends a processed frame, its JSON and then its image, to the detector tests of its channel.
    /// </summary>
    public void PublishFrame(int channel, JObject frame, byte[] image)
    {
        lock (_sync)
            foreach (var test in _detectorTests.Where(t => t.Channel == channel))
                test.Frames.Writer.TryWrite((frame.ToString(Formatting.None), image));
    }

    /// <summary>
    /// Stores a channels group, as the server's administration makes them; the clients only read them.
    /// </summary>
    public string AddChannelsGroup(string name, string? description = null)
    {
        var id = Guid.NewGuid().ToString();
        lock (_sync)
            _channelsGroups[id] = new JObject { ["Id"] = id, ["Name"] = name, ["Description"] = description };
        return id;
    }

    /// <summary>
    /// The persons added to its face base, as stored.
    /// </summary>
    public IReadOnlyList<JObject> Persons { get { lock (_sync) return [.. _persons.Values]; } }

    public int OpenStreams { get { lock (_sync) return _streams.Count + _detectorTests.Count + _settingsSockets.Count; } }

    private string? UserOf(string authorization)
    {
        var parts = authorization.Split(' ', 2);
        if (parts.Length != 2)
            return null;
        if (parts[0] == "Bearer")
            return _tokens.TryGetValue(parts[1], out var user) ? user : null;
        if (parts[0] != "Basic")
            return null;
        string[] credentials;
        try
        {
            credentials = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])).Split(':', 2);
        }
        catch (FormatException)
        {
            return null;
        }
        return credentials.Length == 2 && CheckPassword(credentials[0], credentials[1]) ? credentials[0] : null;
    }

    /// <summary>
    /// A user of any group of the access settings, with that group's password.
    /// </summary>
    private bool CheckPassword(string? login, string? password)
    {
        lock (_sync)
            return login != null && _access.Properties().Any(group => group.Value[login]?.Value<string>() == password);
    }

    private string IssueToken(string login)
    {
        var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        _tokens[token] = login;
        return token;
    }

    private void MapAuth(WebApplication app)
    {
        app.MapPost("/api/auth", async (HttpRequest request) =>
        {
            var body = await ReadAsync(request);
            var login = body["UserName"]?.Value<string>();
            return CheckPassword(login, body["UserPassword"]?.Value<string>())
                ? Json(new JObject { ["token"] = IssueToken(login!) })
                : Results.Unauthorized();
        });
        app.MapGet("/api/auth", (HttpRequest request) =>
        {
            var header = request.Headers.Authorization.ToString();
            var login = header.StartsWith("Basic ") ? UserOf(header) : null;
            return login == null ? Results.Unauthorized() : Results.Text(IssueToken(login));
        });
    }

    private void MapServer(WebApplication app)
    {
        app.MapGet("/api/server", () => Json(JObject.FromObject(new
        {
            Name, ServerID, Version = ApiVersion, ApiVersion, IsArm = false, OsPlatform = "Linux", IsServiceMode = MigrationRuns
        })));
        app.MapPut("/api/server/update", async (HttpRequest request) =>
        {
            Name = (await ReadAsync(request))["Name"]?.Value<string>() ?? Name;
            NotifySettings("ServerSettingsResponse");
            return Results.Ok();
        });
        app.MapGet("/api/server/license", () =>
        {
            int channels;
            lock (_sync)
                channels = _channels.Count;
            return Json(JObject.FromObject(new
            {
                IsDemo = false,
                Type = "Software",
                MaxChannelsCount = 16,
                AvailableDetectors = new { Motion = 16, Intrusion = 16, CrossLine = 16 },
                UseDetectors = new { Motion = channels }
            }));
        });
        app.MapGet("/api/server/license/report", () =>
        {
            int channels;
            lock (_sync)
                channels = _channels.Count;
            // The licence holds 16 channels (/api/server/license): more is the report's fault.
            return Json(JObject.FromObject(new { Errors = channels > 16 ? [$"{channels} channels, the licence holds 16"] : Array.Empty<string>() }));
        });
        app.MapGet("/api/status", () =>
        {
            lock (_sync)
                return Json(new JObject
                {
                    ["ServerStartTime"] = _started,
                    ["Channels"] = new JArray(_channels.Select(c => new JObject
                    {
                        ["AnalyticsChannelID"] = c.Key,
                        ["WorkingStatusInfo"] = WorkingStatus(c.Value)
                    }))
                });
        });
        // Performance is judged on the channels it processes: none enabled, nothing to judge.
        app.MapGet("/api/status/performance", () =>
        {
            lock (_sync)
                return Json(new JValue(_channels.Values.Any(c => c["IsEnabled"]?.Value<bool>() == true) ? "Excellent" : "None"));
        });
        app.MapPost("/api/commands/restart", () => Restart());
        app.MapGet("/api/commands/restart", () => Restart());
    }

    /// <summary>
    /// Kafka settings are taken only when one of the brokers (host:port, comma-separated) accepts a
    /// connection, as the server checks before it uses them.
    /// </summary>
    private static async Task<bool> AnyBrokerAnswersAsync(string brokers)
    {
        foreach (var broker in brokers.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var colon = broker.LastIndexOf(':');
            if (colon >= 0 && int.TryParse(broker[(colon + 1)..], out var port) && await ConnectAsync(broker[..colon], port, TimeSpan.FromSeconds(2)) == null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Connects to host:port within the time given: null, or the exception that the connection ended with.
    /// </summary>
    private static async Task<Exception?> ConnectAsync(string host, int port, TimeSpan timeOut)
    {
        using var client = new System.Net.Sockets.TcpClient();
        try
        {
            await client.ConnectAsync(host, port).WaitAsync(timeOut);
            return null;
        }
        catch (Exception exception) when (exception is System.Net.Sockets.SocketException or TimeoutException or ArgumentException)
        {
            return exception;
        }
    }

    private IResult Restart()
    {
        lock (_sync)
            Restarts++;
        return Results.Ok();
    }

    /// <summary>
    /// An enabled channel works; a disabled one processes nothing.
    /// </summary>
    private static JObject WorkingStatus(JObject channel) => channel["IsEnabled"]?.Value<bool>() == true
        ? new JObject { ["Status"] = "Success", ["Cause"] = "Works" }
        : new JObject { ["Status"] = "Warning", ["Cause"] = "ZeroProcessingSpeed" };

    private void MapChannels(WebApplication app)
    {
        app.MapGet("/api/channels/", () =>
        {
            lock (_sync)
                return Json(new JArray(_channels.Select(c => new JObject
                {
                    ["Index"] = c.Key,
                    ["Name"] = c.Value["Name"],
                    ["IsEnabled"] = c.Value["IsEnabled"],
                    ["Source"] = c.Value["Uri"],
                    ["Status"] = WorkingStatus(c.Value),
                    ["Detectors"] = new JArray(c.Value.SelectTokens("Analytics.Detectors[*].DetectorType"))
                })));
        });
        app.MapPost("/api/channels/", async (HttpRequest request) =>
        {
            var channel = await ReadAsync(request);
            if (string.IsNullOrEmpty(channel["Name"]?.Value<string>()))
                return Results.BadRequest();
            lock (_sync)
                _channels[_channels.Count == 0 ? 0 : _channels.Keys.Max() + 1] = channel;
            NotifySettings("ChannelsServerSettingsResponse");
            return Json(channel);
        });
        app.MapGet("/api/channels/{id:int}", (int id) =>
        {
            lock (_sync)
                return _channels.TryGetValue(id, out var channel) ? Json(channel) : Results.NotFound();
        });
        app.MapPut("/api/channels/{id:int}", async (int id, HttpRequest request) =>
        {
            var channel = await ReadAsync(request);
            lock (_sync)
            {
                if (!_channels.ContainsKey(id))
                    return Results.NotFound();
                _channels[id] = channel;
            }
            NotifySettings("ChannelsServerSettingsResponse");
            return Results.Ok();
        });
        app.MapDelete("/api/channels/{id:int}", (int id) =>
        {
            bool removed;
            lock (_sync)
                removed = _channels.Remove(id);
            NotifySettings("ChannelsServerSettingsResponse");
            return removed ? Results.Ok() : Results.NotFound();
        });
        app.MapPost("/api/channels/enable/{id:int}", (int id) => Enable(id, true));
        app.MapPost("/api/channels/{id:int}/disable", (int id) => Enable(id, false));
        app.MapPost("/api/channels/disableall", () =>
        {
            lock (_sync)
                foreach (var channel in _channels.Values)
                    channel["IsEnabled"] = false;
            NotifySettings("ChannelsServerSettingsResponse");
            return Json(true);
        });
        app.MapPost("/api/channels/multiple/enable", async (HttpRequest request) => ForChannels(await ReadIdsAsync(request), id => _channels[id]["IsEnabled"] = true));
        app.MapPost("/api/channels/multiple/disable", async (HttpRequest request) => ForChannels(await ReadIdsAsync(request), id => _channels[id]["IsEnabled"] = false));
        app.MapPost("/api/channels/multiple/delete", async (HttpRequest request) => ForChannels(await ReadIdsAsync(request), id => _channels.Remove(id)));
        // Each channel is copied under the next free index; the answer is the copies' indexes.
        app.MapPost("/api/channels/multiple/copy", async (HttpRequest request) =>
        {
            var copies = new JArray();
            var result = ForChannels(await ReadIdsAsync(request), id =>
            {
                var copy = _channels.Keys.Max() + 1;
                _channels[copy] = (JObject)_channels[id].DeepClone();
                copies.Add(copy);
            });
            return copies.Count > 0 ? Json(copies) : result;
        });
    }

    private static async Task<List<int>> ReadIdsAsync(HttpRequest request) => (await ReadArrayAsync(request)).Values<int>().ToList();

    /// <summary>
    /// Does the change to every channel asked for, or to none when one of them is not there.
    /// </summary>
    private IResult ForChannels(List<int> ids, Action<int> change)
    {
        lock (_sync)
        {
            if (ids.Count == 0 || !ids.All(_channels.ContainsKey))
                return Results.NotFound();
            ids.ForEach(change);
        }
        NotifySettings("ChannelsServerSettingsResponse");
        return Results.Ok();
    }

    private IResult Enable(int id, bool enabled)
    {
        lock (_sync)
        {
            if (!_channels.TryGetValue(id, out var channel))
                return Json(false);
            channel["IsEnabled"] = enabled;
        }
        NotifySettings("ChannelsServerSettingsResponse");
        return Json(true);
    }

    private void MapStores(WebApplication app)
    {
        app.MapGet("/api/storage", () => { lock (_sync) return Json(_storage); });
        app.MapPut("/api/storage", async (HttpRequest request) =>
        {
            var storage = await ReadAsync(request);
            lock (_sync)
                _storage = storage;
            NotifySettings("ServerSettingsResponse");
            return Results.Ok();
        });
        // The database is checked by connecting to its host and port within the time given; the
        // answer is nothing, or the exception that the connection ended with.
        app.MapPut("/api/storage/check", async (HttpRequest request) =>
        {
            var check = await ReadAsync(request);
            var connection = check["StorageConnectionSettings"];
            var timeOut = TimeSpan.TryParse(check["TimeOut"]?.Value<string>(), out var t) ? t : TimeSpan.FromSeconds(10);
            return await ConnectAsync(connection?["Host"]?.Value<string>() ?? "", connection?["Port"]?.Value<int>() ?? 0, timeOut) is { } exception
                ? Json(exception)
                : Results.Ok();
        });
        app.MapGet("/api/access", () => { lock (_sync) return Json(_access); });
        app.MapPut("/api/access", async (HttpRequest request) =>
        {
            var access = await ReadAsync(request);
            if (access["Admins"] is not JObject { HasValues: true })
                return Results.BadRequest();
            lock (_sync)
                _access = access;
            NotifySettings("ServerSettingsResponse");
            return Results.Ok();
        });
        app.MapPost("/api/access/key", () => Json(new JValue(Convert.ToBase64String(Guid.NewGuid().ToByteArray()))));
        foreach (var route in _integrations.Keys.ToList())
        {
            app.MapGet(route, () => { lock (_sync) return Json(_integrations[route]); });
            app.MapPost(route, async (HttpRequest request) =>
            {
                var settings = await ReadAsync(request);
                lock (_sync)
                    _integrations[route] = settings;
                return Json(settings);
            });
        }
        app.MapGet("/api/integrations/kafka", () => { lock (_sync) return Json(_kafka); });
        app.MapPost("/api/integrations/kafka", async (HttpRequest request) =>
        {
            var kafka = await ReadAsync(request);
            var url = kafka["Url"]?.Value<string>() ?? "";
            if (kafka["IsEnabled"]?.Value<bool?>() == true && !await AnyBrokerAnswersAsync(url))
                return Results.Json(new { code = "KafkaSettingsError", description = $"No Kafka broker answers at {url}" }, statusCode: 400);
            lock (_sync)
                _kafka = kafka;
            return Json(kafka);
        });

        MapEventStore(app, "/api/events/", "events");
        MapEventStore(app, "/api/qr/events", "qr");
        MapEventStore(app, "/api/wagon", "wagons");
    }

    /// <summary>
    /// A store's search answers the ids of its events within [start, end], in time order or
    /// reversed, at most count of them; its read answers the events of the ids asked for, their
    /// stored images only when asked.
    /// </summary>
    private void MapEventStore(WebApplication app, string route, string store)
    {
        app.MapPost(route.TrimEnd('/') + "/find", async (HttpRequest request) =>
        {
            var find = await ReadAsync(request);
            lock (_sync)
                return Json(new JObject { ["events"] = new JArray(Found(Events(store), find, e => e["timestamp"]!.Value<DateTime>()).Select(e => e["id"])) });
        });
        app.MapPost(route, async (HttpRequest request) =>
        {
            var get = await ReadAsync(request);
            var ids = get["events"]?.Values<string>().ToHashSet() ?? new HashSet<string?>();
            bool withImages = get["withImages"]?.Type == JTokenType.Boolean && get["withImages"]!.Value<bool>();
            lock (_sync)
                return Json(new JObject
                {
                    ["events"] = new JArray(Events(store).Where(e => ids.Contains(e["id"]?.Value<string>())).Select(e => withImages ? e : Described(e, "stored_image")))
                });
        });
    }

    /// <summary>
    /// The alarm rules of gestures, class counting and codes, the codes and their groups: each is stored
    /// as the client sends it, under a new id when it is created; the list answers each one's id, name
    /// and description (and a code's value). A code belongs to the groups that list it, as a group holds
    /// the codes that name it: each side reads the other's members.
    /// </summary>
    private void MapRules(WebApplication app)
    {
        string[] described = ["Id", "Name", "Description"], codeDescribed = ["Id", "Name", "CodeValue", "Description"];
        foreach (var route in new[] { "/api/gesture/conditions/", "/api/classcounting/conditions/", "/api/code/conditions/" })
            MapCrud(app, route, new Dictionary<string, JObject>(), described);
        MapCrud(app, "/api/code/codes/", _codes, codeDescribed,
            code => Related(code, "CodesGroups", _codesGroups, described, m => m.Code, m => m.Group),
            (id, code) => Relate(id, code?["CodesGroups"], m => m.Code, g => (id, g)));
        MapCrud(app, "/api/code/groups/", _codesGroups, described,
            group => Related(group, "Codes", _codes, codeDescribed, m => m.Group, m => m.Code),
            (id, group) => Relate(id, group?["Codes"], m => m.Group, c => (c, id)));
        app.MapGet("/api/channelsgroups/", () => { lock (_sync) return Json(new JArray(_channelsGroups.Values)); });
        app.MapGet("/api/channelsgroups/{id}", (string id) => { lock (_sync) return _channelsGroups.TryGetValue(id, out var group) ? Json(group) : Results.NotFound(); });
    }

    private void MapCrud(WebApplication app, string route, Dictionary<string, JObject> items, string[] listed,
        Func<JObject, JObject>? read = null, Action<string, JObject?>? written = null)
    {
        app.MapGet(route, () =>
        {
            lock (_sync)
                return Json(new JArray(items.Values.Select(r => Listed(r, listed))));
        });
        app.MapGet(route + "{id}", (string id) => { lock (_sync) return items.TryGetValue(id, out var item) ? Json(read?.Invoke(item) ?? item) : Results.NotFound(); });
        app.MapPost(route, async (HttpRequest request) =>
        {
            var item = await ReadAsync(request);
            var id = Guid.NewGuid().ToString();
            item["Id"] = id;
            lock (_sync)
            {
                written?.Invoke(id, item);
                items[id] = item;
                return Json(read?.Invoke(item) ?? item);
            }
        });
        app.MapPut(route + "{id}", async (string id, HttpRequest request) =>
        {
            var item = await ReadAsync(request);
            item["Id"] = id;
            lock (_sync)
            {
                if (!items.ContainsKey(id))
                    return Results.NotFound();
                written?.Invoke(id, item);
                items[id] = item;
            }
            return Results.Ok();
        });
        app.MapDelete(route + "{id}", (string id) =>
        {
            lock (_sync)
            {
                written?.Invoke(id, null);
                return items.Remove(id) ? Results.Ok() : Results.NotFound();
            }
        });
    }

    /// <summary>
    /// The item with its members of the other side, each described by the keys listed.
    /// </summary>
    private JObject Related(JObject item, string name, Dictionary<string, JObject> others, string[] listed,
        Func<(string Code, string Group), string> self, Func<(string Code, string Group), string> other)
    {
        var copy = (JObject)item.DeepClone();
        copy[name] = new JArray(_codeMembers.Where(m => self(m) == item["Id"]!.Value<string>() && others.ContainsKey(other(m)))
            .Select(m => Listed(others[other(m)], listed)));
        return copy;
    }

    private static JObject Listed(JObject item, string[] keys) => new(keys.Select(key => new JProperty(key, item[key])));

    /// <summary>
    /// The item's members become those it lists (none once it is deleted); the list is kept as
    /// memberships, not in the item.
    /// </summary>
    private void Relate(string id, JToken? members, Func<(string Code, string Group), string> self, Func<string, (string, string)> member)
    {
        _codeMembers.RemoveWhere(m => self(m) == id);
        foreach (var other in members?.Select(m => m["Id"]?.Value<string>()).OfType<string>() ?? [])
            _codeMembers.Add(member(other));
        (members?.Parent as JProperty)?.Remove();
    }

    /// <summary>
    /// The items whose time is within the find's [start, end], in time order or reversed, at most count of them.
    /// </summary>
    private static IEnumerable<JObject> Found(IEnumerable<JObject> items, JObject find, Func<JObject, DateTime> time)
    {
        var start = find["start"]?.Type == JTokenType.Date ? find["start"]!.Value<DateTime>() : DateTime.MinValue;
        var end = find["end"]?.Type == JTokenType.Date ? find["end"]!.Value<DateTime>() : DateTime.MaxValue;
        IEnumerable<JObject> found = items.Where(e => time(e) is var t && t >= start && t <= end).OrderBy(time).ToList();
        if (find["descending"]?.Type == JTokenType.Boolean && find["descending"]!.Value<bool>())
            found = found.Reverse();
        if (find["count"]?.Type == JTokenType.Integer)
            found = found.Take(find["count"]!.Value<int>());
        return found;
    }

    private List<JObject> Events(string store) => _events.TryGetValue(store, out var list) ? list : new List<JObject>();

    private void MapAreas(WebApplication app)
    {
        app.MapPost("/api/parking/open", async (HttpRequest request) =>
        {
            var open = await ReadAsync(request);
            lock (_sync)
            {
                if (_activeParkings.Any(p => JToken.DeepEquals(p["parking"], open["parking"]) && JToken.DeepEquals(p["number"], open["number"])))
                    return Results.Json(new { code = "CarInParking", description = $"{open["number"]} is already in the parking" }, statusCode: 409);
                var parking = new JObject
                {
                    ["event"] = "enter_parking", ["id"] = Guid.NewGuid().ToString(), ["timestamp"] = DateTime.UtcNow,
                    ["parking"] = open["parking"], ["number"] = open["number"], ["country"] = open["country"], ["enter"] = open["enter"]
                };
                _activeParkings.Add(parking);
                _parkingEvents.Add(parking);
                return Json(parking);
            }
        });
        app.MapPost("/api/parking/close", async (HttpRequest request) =>
        {
            var close = await ReadAsync(request);
            lock (_sync)
            {
                var parking = _activeParkings.FirstOrDefault(p => JToken.DeepEquals(p["id"], close["id"]));
                if (parking == null)
                    return Results.NotFound();
                _activeParkings.Remove(parking);
                var closed = (JObject)parking.DeepClone();
                closed["event"] = "exit_parking";
                closed["timestamp"] = DateTime.UtcNow;
                closed["exit"] = close["exit"];
                _parkingEvents[_parkingEvents.IndexOf(parking)] = closed;
                return Json(closed);
            }
        });
        app.MapPost("/api/parking/active", async (HttpRequest request) =>
        {
            var parkings = (await ReadAsync(request))["parkings"]?.Values<string>().ToList();
            lock (_sync)
                return Json(new JArray(_activeParkings.Where(p => parkings == null || parkings.Count == 0 || parkings.Contains(p["parking"]?.Value<string>()))));
        });
        // The parkings (each stays one event, its exit replacing its entry) found by car park, number,
        // country and the time of entry, then read by their ids.
        app.MapPost("/api/parking/events/find", async (HttpRequest request) =>
        {
            var find = await ReadAsync(request);
            var (parkings, numbers) = (find["parkings"]?.Values<string>().ToList(), find["numbers"]?.Values<string>().ToList());
            lock (_sync)
            {
                var asked = _parkingEvents.Where(p => (parkings is not { Count: > 0 } || parkings.Contains(p["parking"]?.Value<string>()))
                    && (numbers is not { Count: > 0 } || numbers.Contains(p["number"]?.Value<string>(), StringComparer.OrdinalIgnoreCase))
                    && (find["country"] is null or { Type: JTokenType.Null } || JToken.DeepEquals(p["country"], find["country"])));
                return Json(new JObject { ["parkings"] = new JArray(Found(asked, find, p => Date(p["enter"]?["timestamp"] ?? p["timestamp"])).Select(p => p["id"])) });
            }
        });
        app.MapPost("/api/parking/events", async (HttpRequest request) =>
        {
            var ids = (await ReadAsync(request))["parkings"]?.Values<string>().ToList() ?? [];
            lock (_sync)
                return Json(new JObject { ["parkings"] = new JArray(_parkingEvents.Where(p => ids.Contains(p["id"]?.Value<string>()))) });
        });
        app.MapGet("/api/parking/group", () => { lock (_sync) return Json(new JArray(_parkingGroups.Values)); });
        app.MapPost("/api/parking/group/add", async (HttpRequest request) =>
        {
            var group = new JObject { ["id"] = Guid.NewGuid().ToString(), ["name"] = (await ReadAsync(request))["name"] };
            lock (_sync)
                _parkingGroups[group["id"]!.Value<string>()!] = group;
            return Json(group);
        });
        app.MapPost("/api/parking/group/modify", async (HttpRequest request) =>
        {
            var modify = await ReadAsync(request);
            lock (_sync)
            {
                if (!_parkingGroups.TryGetValue(modify["id"]?.Value<string>() ?? "", out var group))
                    return Results.NotFound();
                group["name"] = modify["modify"]?["name"];
                return Json(group);
            }
        });
        app.MapPost("/api/parking/group/delete", async (HttpRequest request) =>
        {
            var id = (await ReadAsync(request))["id"]?.Value<string>() ?? "";
            lock (_sync)
                return _parkingGroups.Remove(id) ? Results.Ok() : Results.NotFound();
        });
        app.MapPost("/api/auto/cars/add", async (HttpRequest request) =>
        {
            var car = await ReadAsync(request);
            car["id"] = Guid.NewGuid().ToString();
            lock (_sync)
                _cars[car["id"]!.Value<string>()!] = car;
            return Json(car);
        });
        app.MapPost("/api/auto/cars/find", async (HttpRequest request) =>
        {
            var find = await ReadAsync(request);
            lock (_sync)
            {
                var car = _cars.Values.FirstOrDefault(c => JToken.DeepEquals(c["number"], find["number"])
                    && (find["country"] is null or { Type: JTokenType.Null } || JToken.DeepEquals(c["country"], find["country"])));
                return car == null ? Results.NotFound() : Json(car);
            }
        });
        app.MapPost("/api/face/addperson", async (HttpRequest request) =>
        {
            var person = await ReadAsync(request);
            lock (_sync)
            {
                if (AlreadyInBase(person, null) is { } conflict)
                    return conflict;
                person["id"] = Guid.NewGuid().ToString();
                person["added"] = DateTime.UtcNow;
                _persons[person["id"]!.Value<string>()!] = person;
                return Json(person);
            }
        });
        app.MapGet("/api/face/person/{id}", (string id) =>
        {
            lock (_sync)
                return _persons.TryGetValue(id, out var person) ? Json(person) : Results.NotFound();
        });
        app.MapPost("/api/macros/{channel:int}", (int channel) =>
        {
            lock (_sync)
            {
                if (!_channels.ContainsKey(channel))
                    return Json(false);
                MacrosRun.Add(channel);
                return Json(true);
            }
        });
    }

    /// <summary>
    /// The face base beside adding and reading one person: its licence, every person (photos only
    /// when asked for), persons by id, the groups (a new list replaces the old, and persons keep only
    /// the groups that stay), an edit (the photo only when it is to be replaced), and a person deleted
    /// or restored, which stays in the base marked as deleted.
    /// </summary>
    private void MapFaceBase(WebApplication app)
    {
        app.MapGet("/api/face/license", () => Json(new JObject { ["maxpersons"] = MaxPersons, ["islicenseexpired"] = false }));
        app.MapGet("/api/face/persons", (HttpRequest request) =>
        {
            bool withPhoto = string.Equals(request.Query["need_photo"], "true", StringComparison.OrdinalIgnoreCase);
            lock (_sync)
                return Json(new JArray(_persons.Values.Select(p => withPhoto ? p : Described(p, "photo"))));
        });
        app.MapPost("/api/face/persons/", async (HttpRequest request) =>
        {
            var ids = (await ReadArrayAsync(request)).Values<string>();
            lock (_sync)
                return Json(new JArray(ids.Where(id => id != null && _persons.ContainsKey(id)).Select(id => _persons[id!])));
        });
        app.MapGet("/api/face/groups", () => { lock (_sync) return Json(_personGroups); });
        app.MapPost("/api/face/groups", async (HttpRequest request) =>
        {
            var groups = await ReadArrayAsync(request);
            lock (_sync)
            {
                _personGroups = groups;
                foreach (var person in _persons.Values.Where(p => p["groups"] is JArray))
                    person["groups"] = new JArray(person["groups"]!.Select(g => groups.FirstOrDefault(n => JToken.DeepEquals(n["id"], g["id"]))).OfType<JToken>());
            }
            return Results.Ok();
        });
        app.MapPost("/api/face/editperson", async (HttpRequest request) =>
        {
            var edit = await ReadAsync(request);
            bool updatePhoto = string.Equals(request.Query["updatePhoto"], "true", StringComparison.OrdinalIgnoreCase);
            lock (_sync)
            {
                if (!_persons.TryGetValue(edit["id"]?.Value<string>() ?? "", out var person))
                    return Results.NotFound();
                if (AlreadyInBase(edit, person) is { } conflict)
                    return conflict;
                if (!updatePhoto)
                    edit["photo"] = person["photo"];
                edit["added"] = person["added"];
                edit["deleted"] = person["deleted"];
                _persons[person["id"]!.Value<string>()!] = edit;
                return Json(edit);
            }
        });
        app.MapPost("/api/face/deleteperson", async (HttpRequest request) => MarkDeleted(await ReadAsync(request), true));
        app.MapPost("/api/face/restoreperson", async (HttpRequest request) => MarkDeleted(await ReadAsync(request), false));
    }

    /// <summary>
    /// A person of the same names and birth date as another one in the base (but the one it edits) is refused.
    /// </summary>
    private IResult? AlreadyInBase(JObject person, JObject? edited) =>
        _persons.Values.Any(p => p != edited && new[] { "lastname", "firstname", "middlename", "birthdate" }.All(k => JToken.DeepEquals(p[k], person[k])))
            ? Results.Json(new { code = "PersonAlreadyExist", description = "The person is already in the base" }, statusCode: 409)
            : null;

    private IResult MarkDeleted(JObject request, bool deleted)
    {
        lock (_sync)
        {
            if (!_persons.TryGetValue(request["object"]?.Value<string>() ?? "", out var person))
                return Results.NotFound();
            person["deleted"] = deleted;
            return Results.Ok();
        }
    }

    private bool MigrationRuns { get { lock (_sync) return _migration["status"]!.Value<string>() == "InProgress"; } }

    /// <summary>
    /// Its one migration, the face templates: run, it takes the persons one by one (MigrationStep
    /// each); a person with a photo gets a template again, one without is a failed object of the
    /// report, and the migration ends with errors. The server is in service mode while it runs; a cancel stops it where it is.
    /// </summary>
    private void MapMigrations(WebApplication app)
    {
        const string route = "/api/migrations/face-method-template-migration";
        app.MapGet("/api/migrations/", () => { lock (_sync) return Json(new JArray(Described(_migration, "progress", "failed_objects"))); });
        app.MapGet(route + "/status", () => { lock (_sync) return Json(Described(_migration, "is_available", "last_update", "failed_objects")); });
        app.MapGet(route + "/report", () => { lock (_sync) return Json(Described(_migration, "progress")); });
        app.MapPost(route, () =>
        {
            List<JObject> persons;
            var run = new CancellationTokenSource();
            lock (_sync)
            {
                if (MigrationRuns)
                    return Results.Conflict();
                persons = _persons.Values.ToList();
                _migrationRun = run;
                foreach (var (key, value) in new (string, JToken)[] { ("status", "InProgress"), ("is_available", false), ("progress", 0),
                    ("total_count", persons.Count), ("success_count", 0), ("failed_count", 0), ("failed_objects", new JArray()), ("last_update", DateTime.UtcNow) })
                    _migration[key] = value;
            }
            _ = Task.Run(async () =>
            {
                try
                {
                    foreach (var person in persons)
                    {
                        await Task.Delay(MigrationStep, run.Token);
                        lock (_sync)
                        {
                            bool moved = person["photo"] is { Type: JTokenType.String } photo && photo.Value<string>() != "";
                            _migration[moved ? "success_count" : "failed_count"] = _migration[moved ? "success_count" : "failed_count"]!.Value<int>() + 1;
                            if (!moved)
                                ((JArray)_migration["failed_objects"]!).Add(new JObject
                                {
                                    ["id"] = Guid.NewGuid(), ["object_type"] = "PersonObjectMigrationFailed", ["person_object_id"] = person["id"]
                                });
                            _migration["progress"] = 100 * (_migration["success_count"]!.Value<int>() + _migration["failed_count"]!.Value<int>()) / persons.Count;
                        }
                    }
                    EndMigration(false);
                }
                catch (OperationCanceledException)
                {
                    EndMigration(true);
                }
            });
            return Results.Ok();
        });
        app.MapDelete(route, () =>
        {
            lock (_sync)
            {
                if (!MigrationRuns)
                    return Results.NotFound();
                _migrationRun!.Cancel();
                return Results.Ok();
            }
        });
    }

    private void EndMigration(bool cancelled)
    {
        lock (_sync)
        {
            var status = cancelled ? "Cancelled" : _migration["failed_count"]!.Value<int>() > 0 ? "CompletedWithErrors" : "Completed";
            _migration["status"] = status;
            _migration["is_available"] = status != "Completed";
            if (!cancelled)
                _migration["progress"] = 100;
            _migration["last_update"] = DateTime.UtcNow;
        }
    }

    private static JObject Described(JObject item, params string[] without)
    {
        var copy = (JObject)item.DeepClone();
        foreach (var key in without)
            copy.Remove(key);
        return copy;
    }

    /// <summary>
    /// The reports, worked out from the stored events of the channel asked for: people counted in and
    /// out in each interval; each zone's active periods (between its ZoneActive and ZoneInactive
    /// events) within the days (the end date's whole) and hours asked for, with the hours it was active
    /// and not; a heat map of the events' region centres in each period of those days; and the face
    /// appearances on the cameras asked for,
    /// counted in each interval, persons of excluded groups apart.
    /// </summary>
    private void MapReports(WebApplication app)
    {
        app.MapPost("/api/events/report/counter/", async (HttpRequest request) =>
        {
            var report = await ReadAsync(request);
            var (from, to, step) = (Date(report["DateTimeFrom"]), Date(report["DateTimeTo"]), TimeSpan.Parse(report["Interval"]!.Value<string>()!));
            var events = ChannelEvents(report["ChannelID"]);
            var results = new JArray();
            for (var t = from; t < to && step > TimeSpan.Zero; t += step)
                results.Add(new JObject
                {
                    ["IntervalFrom"] = t, ["IntervalTo"] = t + step,
                    ["IntervalInCount"] = events.Count(e => (string?)e["event"] == "CounterIn" && Within(e["timestamp"], t, t + step)),
                    ["IntervalOutCount"] = events.Count(e => (string?)e["event"] == "CounterOut" && Within(e["timestamp"], t, t + step))
                });
            return Json(new JObject { ["Request"] = report, ["Results"] = results });
        });
        app.MapPost("/api/events/report/device/", async (HttpRequest request) =>
        {
            var report = await ReadAsync(request);
            var (from, to) = (Date(report["StartDate"]), Date(report["EndDate"]).Date.AddDays(1));
            var slots = Slots(report, from, to).ToList();
            var intervals = new JArray();
            var zones = new JArray();
            foreach (var zone in ChannelEvents(report["ChannelID"]).Where(e => e["zone"] != null).GroupBy(e => e["zone"]!.Value<int>()))
            {
                var changes = zone.OrderBy(e => Date(e["timestamp"])).ToList();
                double active = 0;
                foreach (var (start, end) in slots)
                    for (var i = 0; i < changes.Count; i++)
                    {
                        if ((string?)changes[i]["event"] != "ZoneActive")
                            continue;
                        var a = Max(Date(changes[i]["timestamp"]), start);
                        var b = Min(i + 1 < changes.Count ? Date(changes[i + 1]["timestamp"]) : to, end);
                        if (a >= b)
                            continue;
                        intervals.Add(new JObject { ["StartDateTime"] = a, ["EndDateTime"] = b, ["Activity"] = 1.0, ["ZoneId"] = zone.Key });
                        active += (b - a).TotalHours;
                    }
                zones.Add(new JObject { ["Id"] = zone.Key, ["Active"] = active, ["NonActive"] = slots.Sum(s => (s.End - s.Start).TotalHours) - active });
            }
            return Json(new JObject { ["Intervals"] = intervals, ["ZonesActivities"] = zones });
        });
        app.MapPost("/api/events/report/heatmap/", async (HttpRequest request) =>
        {
            const int size = 32;
            var report = await ReadAsync(request);
            var (from, to, step) = (Date(report["StartDate"]), Date(report["EndDate"]).Date.AddDays(1), TimeSpan.Parse(report["Period"]!.Value<string>()!));
            var events = ChannelEvents(report["ChannelID"]);
            var results = new JArray();
            for (var t = from; t < to && step > TimeSpan.Zero; t += step)
            {
                var inPeriod = events.Where(e => Within(e["timestamp"], t, t + step)).ToList();
                var interval = new JObject { ["StartDateTime"] = t, ["EndDateTime"] = t + step, ["IgnoredByRequest"] = !Slots(report, t, t + step).Any(), ["IsNoData"] = inPeriod.Count == 0 };
                if (inPeriod.Count > 0)
                {
                    var data = new float[size * size];
                    // A region is {"Location": "x, y", "Size": "w, h"}, in parts of the frame.
                    foreach (var region in inPeriod.Select(e => e["region"]).OfType<JObject>())
                    {
                        var (at, extent) = (Pair(region["Location"]), Pair(region["Size"]));
                        data[Math.Clamp((int)((at[1] + extent[1] / 2) * size), 0, size - 1) * size + Math.Clamp((int)((at[0] + extent[0] / 2) * size), 0, size - 1)]++;
                    }
                    using var packed = new MemoryStream();
                    using (var deflate = new System.IO.Compression.DeflateStream(packed, System.IO.Compression.CompressionMode.Compress))
                        deflate.Write(System.Runtime.InteropServices.MemoryMarshal.AsBytes(data.AsSpan()));
                    interval["IntensityMatrix"] = new JObject { ["Data"] = Convert.ToBase64String(packed.ToArray()), ["Width"] = size, ["Height"] = size };
                }
                results.Add(interval);
            }
            return Json(new JObject { ["Request"] = report, ["Results"] = results });
        });
        app.MapPost("/api/face/report/unique", async (HttpRequest request) =>
        {
            var report = await ReadAsync(request);
            var (from, to, step) = (Date(report["start"]), Date(report["end"]), TimeSpan.Parse(report["interval"]!.Value<string>()!));
            var markers = report["markers"]?.Values<string>().ToHashSet() ?? [];
            List<(JObject Appearance, string Person, bool Excluded)> seen;
            lock (_sync)
                seen = Events("faces").Where(f => markers.Contains((string?)f["marker"]) && Within(f["start"], from, to))
                    .OrderBy(f => Date(f["start"]))
                    .Select(f => (f, (string?)f["recognition"]?["id"] ?? (string)f["id"]!, Excluded(report["groups"], (string?)f["recognition"]?["id"])))
                    .ToList();
            var intervals = new JArray();
            for (var t = from; t < to && step > TimeSpan.Zero; t += step)
            {
                var inInterval = seen.Where(f => Within(f.Appearance["start"], t, t + step)).ToList();
                intervals.Add(new JObject
                {
                    ["start"] = t, ["end"] = t + step,
                    ["total_persons"] = inInterval.Count(f => !f.Excluded), ["unique_persons"] = inInterval.Where(f => !f.Excluded).Select(f => f.Person).Distinct().Count(),
                    ["excluded_total_persons"] = inInterval.Count(f => f.Excluded), ["excluded_unique_persons"] = inInterval.Where(f => f.Excluded).Select(f => f.Person).Distinct().Count()
                });
            }
            var answer = new JObject { ["markers"] = report["markers"], ["start"] = from, ["end"] = to, ["interval"] = report["interval"], ["intervals"] = intervals };
            if (report["detailed"]?.Value<bool>() == true)
                answer["detailed"] = new JObject
                {
                    ["appearances"] = new JArray(seen.Select((f, i) =>
                    {
                        var appearance = (JObject)f.Appearance.DeepClone();
                        appearance["unique_report"] = new JObject { ["unique"] = seen.FindIndex(o => o.Person == f.Person) == i, ["excluded"] = f.Excluded };
                        return appearance;
                    }))
                };
            return Json(answer);
        });
    }

    private static DateTime Date(JToken? token) => token?.Type == JTokenType.Date ? token.Value<DateTime>() : DateTime.Parse(token!.Value<string>()!, System.Globalization.CultureInfo.InvariantCulture);

    private static bool Within(JToken? time, DateTime start, DateTime end) => Date(time) is var at && at >= start && at < end;

    private static float[] Pair(JToken? value) =>
        value!.Value<string>()!.Split(',').Select(v => float.Parse(v.Trim(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    private static DateTime Min(DateTime a, DateTime b) => a < b ? a : b;

    private static DateTime Max(DateTime a, DateTime b) => a > b ? a : b;

    private List<JObject> ChannelEvents(JToken? channel)
    {
        lock (_sync)
            return Events("events").Where(e => e["channel"]?.ToString() == channel?.ToString()).ToList();
    }

    /// <summary>
    /// The parts of [from, to) that fall on the days of the week and between the times of day asked for.
    /// </summary>
    private static IEnumerable<(DateTime Start, DateTime End)> Slots(JObject request, DateTime from, DateTime to)
    {
        var days = request["DaysOfWeek"]?.ToString() ?? "All";
        var (dayStart, dayEnd) = (TimeSpan.Parse(request["StartTimeOfDay"]?.Value<string>() ?? "00:00:00"), TimeSpan.Parse(request["EndTimeOfDay"]?.Value<string>() ?? "1.00:00:00"));
        for (var day = from.Date; day < to; day = day.AddDays(1))
        {
            if (days != "All" && (int.TryParse(days, out var bits) ? (bits >> (int)day.DayOfWeek & 1) == 0 : !days.Contains(day.DayOfWeek.ToString())))
                continue;
            var (start, end) = (Max(day + dayStart, from), Min(day + (dayEnd == TimeSpan.Zero ? TimeSpan.FromDays(1) : dayEnd), to));
            if (start < end)
                yield return (start, end);
        }
    }

    /// <summary>
    /// A recognised person is left out when one of their groups is excluded, or none is included.
    /// </summary>
    private bool Excluded(JToken? groups, string? person)
    {
        lock (_sync)
        {
            var of = person != null && _persons.TryGetValue(person, out var p) ? p["groups"]?.Select(g => (string?)g["id"]).ToList() ?? [] : [];
            return groups?["exclude"]?.Values<string>().Any(of.Contains) == true
                || groups?["include"] is JArray { Count: > 0 } include && !include.Values<string>().Any(of.Contains);
        }
    }

    private void MapStreams(WebApplication app)
    {
        app.MapPost("/api/events/stream", async (HttpContext context) =>
        {
            var parts = Channel.CreateUnbounded<byte[]>();
            lock (_sync)
                _streams.Add(parts);
            var cut = _streamCuts.Token;
            try
            {
                context.Response.ContentType = $"multipart/x-mixed-replace; boundary={Boundary}";
                await context.Response.Body.FlushAsync();
                using var both = CancellationTokenSource.CreateLinkedTokenSource(cut, context.RequestAborted);
                await foreach (var part in parts.Reader.ReadAllAsync(both.Token))
                {
                    await context.Response.Body.WriteAsync(part, both.Token);
                    await context.Response.Body.FlushAsync(both.Token);
                }
            }
            catch (OperationCanceledException) when (cut.IsCancellationRequested)
            {
                context.Abort();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                lock (_sync)
                    _streams.Remove(parts);
            }
        });
        app.Map("/ws/detectors/test", async (HttpContext context) =>
        {
            using var socket = await AcceptAsync(context);
            var request = socket == null ? null : await ReceiveAuthorizedAsync(socket, context.RequestAborted);
            if (request == null)
                return;
            var test = (Channel: request["ChannelID"]?.Value<int>() ?? -1, Frames: Channel.CreateUnbounded<(string Json, byte[] Image)>());
            lock (_sync)
                _detectorTests.Add(test);
            try
            {
                await foreach (var (json, image) in test.Frames.Reader.ReadAllAsync(context.RequestAborted))
                {
                    await socket!.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, context.RequestAborted);
                    await socket.SendAsync(image, WebSocketMessageType.Binary, true, context.RequestAborted);
                }
            }
            catch (Exception e) when (e is OperationCanceledException or WebSocketException)
            {
            }
            finally
            {
                lock (_sync)
                    _detectorTests.Remove(test);
            }
        });
        app.Map("/ws/server/settings", async (HttpContext context) =>
        {
            using var socket = await AcceptAsync(context);
            if (socket == null || await ReceiveAuthorizedAsync(socket, context.RequestAborted) == null)
                return;
            var messages = Channel.CreateUnbounded<string>();
            lock (_sync)
                _settingsSockets.Add(messages);
            try
            {
                await foreach (var message in messages.Reader.ReadAllAsync(context.RequestAborted))
                    await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, context.RequestAborted);
            }
            catch (Exception e) when (e is OperationCanceledException or WebSocketException)
            {
            }
            finally
            {
                lock (_sync)
                    _settingsSockets.Remove(messages);
            }
        });
    }

    private static async Task<WebSocket?> AcceptAsync(HttpContext context)
    {
        if (context.WebSockets.IsWebSocketRequest)
            return await context.WebSockets.AcceptWebSocketAsync();
        context.Response.StatusCode = StatusCodes.Status400BadRequest;
        return null;
    }

    /// <summary>
    /// The first message of a socket carries its authorization; a socket that is not authorized is
    /// closed.
    /// </summary>
    private async Task<JObject?> ReceiveAuthorizedAsync(WebSocket socket, CancellationToken cancellationToken)
    {
        var buffer = new byte[64 * 1024];
        using var message = new MemoryStream();
        WebSocketReceiveResult result;
        do
        {
            result = await socket.ReceiveAsync(buffer, cancellationToken);
            message.Write(buffer, 0, result.Count);
        } while (!result.EndOfMessage);
        var request = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
        var authorization = request["Authorization"];
        if (UserOf($"{authorization?["Scheme"]} {authorization?["Credentials"]}") != null)
            return request;
        await socket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "Unauthorized", cancellationToken);
        return null;
    }

    private void NotifySettings(string derivedType)
    {
        var message = new JObject { ["derivedType"] = derivedType, ["TimeStamp"] = DateTime.UtcNow }.ToString(Formatting.None);
        lock (_sync)
            foreach (var socket in _settingsSockets)
                socket.Writer.TryWrite(message);
    }

    private static string Description(string modelName) =>
        "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion>" +
        $"<device><deviceType>urn:schemas-upnp-org:device:Basic:1</deviceType><friendlyName>{modelName}</friendlyName><modelName>{modelName}</modelName></device></root>";

    private static async Task<JObject> ReadAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
    }

    private static async Task<JArray> ReadArrayAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        return JArray.Parse(await reader.ReadToEndAsync());
    }

    private static IResult Json(object value) =>
        Results.Text(value is JToken token ? token.ToString(Formatting.None) : JsonConvert.SerializeObject(value), "application/json");

    /// <summary>
    /// Completes once the process is told to stop (Ctrl+C, SIGTERM).
    /// </summary>
    public Task WaitForShutdownAsync() => _app!.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        _streamCuts.Cancel();
        if (_app != null)
            await _app.DisposeAsync();
    }
}
