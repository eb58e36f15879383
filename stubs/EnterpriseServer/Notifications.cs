// Part of the enterprise server stand-in (see EnterpriseServer.cs): the notifications hub and the
// server-sent-events stream, both fed by Store.Notify.
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using TelreRex.Enterprise.Domain.Shared;

namespace EnterpriseServer;

[Microsoft.AspNetCore.Authorization.Authorize]
public sealed class NotificationsHubServer : Hub;

public sealed class Notifications(IServiceProvider services)
{
    private sealed record Subscriber(string? UserId, Channel<(string Name, string Data)> Queue);

    private readonly ConcurrentDictionary<Subscriber, byte> _subscribers = new();

    public void Publish(UserId? userId, string name, object payload)
    {
        var hub = services.GetRequiredService<IHubContext<NotificationsHubServer>>();
        var clients = userId is null ? hub.Clients.All : hub.Clients.User(userId.Value.ToString());
        _ = clients.SendAsync(name, payload);

        var options = services.GetRequiredService<IOptions<JsonOptions>>().Value.SerializerOptions;
        var data = JsonSerializer.Serialize(payload, payload.GetType(), options);
        foreach (var subscriber in _subscribers.Keys.Where(s => userId is null || s.UserId == userId.Value.ToString()))
            subscriber.Queue.Writer.TryWrite((name, data));
    }

    /// <summary>
    /// GET api/EventsSubscription/client: the notifications of the signed-in user as
    /// server-sent events, with a comment line every keepAliveInterval seconds.
    /// </summary>
    public async Task StreamAsync(HttpContext context, int keepAliveInterval)
    {
        var subscriber = new Subscriber(context.User.FindFirstValue(Tokens.SubjectClaim), Channel.CreateUnbounded<(string, string)>());
        _subscribers.TryAdd(subscriber, 0);
        try
        {
            context.Response.ContentType = "text/event-stream";
            await context.Response.WriteAsync(": connected\n\n", context.RequestAborted);
            await context.Response.Body.FlushAsync(context.RequestAborted);
            var keepAlive = TimeSpan.FromSeconds(Math.Max(1, keepAliveInterval));
            long id = 0;
            while (!context.RequestAborted.IsCancellationRequested)
            {
                using var wait = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted);
                wait.CancelAfter(keepAlive);
                string text;
                try
                {
                    var (name, data) = await subscriber.Queue.Reader.ReadAsync(wait.Token);
                    text = $"id: {++id}\nevent: {name}\ndata: {data}\n\n";
                }
                catch (OperationCanceledException) when (!context.RequestAborted.IsCancellationRequested)
                {
                    text = ": keep-alive\n\n";
                }

                await context.Response.WriteAsync(text, context.RequestAborted);
                await context.Response.Body.FlushAsync(context.RequestAborted);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            _subscribers.TryRemove(subscriber, out _);
        }
    }
}
