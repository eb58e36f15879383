using System.Diagnostics;
using System.Net.WebSockets;
using System.Text.Json;
using Microsoft.Extensions.Options;
using TelreRex.Integrations.PercoWeb.Interfaces;
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models;
using TelreRex.Integrations.PercoWeb.Models.Perco;
using TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

namespace TelreRex.Integrations.PercoWeb.Services;

/// <summary>
/// The WebSocket mode: once logged in, the service connects to the access-control server's socket
/// (path "ws"), authenticates with its token, subscribes to verify events and opens verification
/// on the templates of the points that have a binding. Each verify request of such a point is
/// checked as a person or car and answered with verify_confirm: the user's id allows, none denies.
/// A broken connection is made again after ten seconds; a refused token is renewed first.
/// </summary>
public class PercoWebSocketService(
    IPercoWebSdkService percoWebSdkService,
    IPercoWebVerificationService percoWebVerificationService,
    IOptionsMonitor<Configuration> optionsMonitor,
    IReportersFactory reportersFactory) : BackgroundService, IPercoWebSocketService
{
    private static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds(10);
    private readonly SemaphoreSlim _sending = new(1, 1);

    public int SubscribedPointsCount { get; private set; }

    public bool IsConnected { get; private set; }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var reporterContext = reportersFactory.Create<IPercoWebSocketReporter, PercoWebSocketService>();
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await RunAsync(reporterContext.Reporter, stoppingToken);
            }
            catch (Exception exception) when (!stoppingToken.IsCancellationRequested)
            {
                reporterContext.Reporter.WebSocketError(exception.Message);
            }
            IsConnected = false;
            SubscribedPointsCount = 0;
            await Task.Delay(ReconnectDelay, stoppingToken);
        }
    }

    private async Task RunAsync(IPercoWebSocketReporter reporter, CancellationToken cancellationToken)
    {
        var token = await percoWebSdkService.WaitForAuthenticationAsync(cancellationToken);
        var uri = new UriBuilder(new Uri(optionsMonitor.CurrentValue.PercoWebServer.Uri, "ws"))
        {
            Scheme = optionsMonitor.CurrentValue.PercoWebServer.Uri.Scheme == Uri.UriSchemeHttps ? "wss" : "ws"
        }.Uri;
        using var socket = new ClientWebSocket();
        await socket.ConnectAsync(uri, cancellationToken);
        reporter.WebSocketConnected(uri);

        await SendAsync(socket, new WsOutgoingEnvelope<object>(WsChannel.Auth, new { token }), cancellationToken);
        if ((await ReceiveAsync(socket, cancellationToken))?.Error is { } error)
        {
            reporter.WebSocketError(error);
            await percoWebSdkService.AuthAsync(reporter, cancellationToken);
            return;
        }
        await SendAsync(socket, new WsSubscribeChannelEnvelope(WsChannel.SysServer), cancellationToken);
        await SendAsync(socket, new WsOutgoingEnvelope<WsSubscribeEventsCommand>(WsChannel.SysServer,
            new WsSubscribeEventsCommand(WsCommand.Subscribe, [(int)EventCategory.Verify])), cancellationToken);
        var points = await SubscribeAsync(socket, reporter, cancellationToken);
        if (points is null)
            return;
        IsConnected = true;

        while (await ReceiveAsync(socket, cancellationToken) is { } envelope)
        {
            if (envelope.Error is not null)
                reporter.WebSocketError(envelope.Error);
            else if (envelope.Message is { ValueKind: JsonValueKind.Object } message
                     && message.TryGetProperty("event", out var category) && category.TryGetInt32(out var value) && value == (int)EventCategory.Verify
                     && message.Deserialize<WsVerifyRequest>() is { } request && request.IsActionable())
                _ = VerifyAsync(socket, points, request, reporter, cancellationToken);
        }
        reporter.WebSocketClosed(socket.CloseStatusDescription ?? string.Empty);
    }

    /// <summary>
    /// Opens verification on the templates of the points that are bound to an analytics channel and
    /// asks to check each of those points; the others are skipped.
    /// </summary>
    private async Task<IReadOnlyDictionary<uint, VerifyPointInternal>?> SubscribeAsync(ClientWebSocket socket, IPercoWebSocketReporter reporter, CancellationToken cancellationToken)
    {
        var verifyPoints = await percoWebSdkService.GetVerifyPointsInternalAsync(reporter, cancellationToken);
        if (verifyPoints is null)
            return null;
        var boundPoints = optionsMonitor.CurrentValue.AnalyticsServers.SelectMany(r => r.Pairs).Select(r => r.VerifyPointId).ToHashSet();
        var points = new Dictionary<uint, VerifyPointInternal>();
        foreach (var verifyPoint in verifyPoints)
        {
            if (boundPoints.Contains(verifyPoint.Id))
                points[verifyPoint.Id] = verifyPoint;
            else
                reporter.SubscriptionSkipped(verifyPoint.Id, "нет связки с каналом сервера аналитики");
        }
        var templates = points.Values.Select(r => r.VerifyTemplateId).Distinct().ToList();
        foreach (var template in templates)
            await SendAsync(socket, new WsOutgoingEnvelope<WsTemplateCommand>(WsChannel.SysServer, new WsTemplateCommand(WsCommand.VerifyOpen, template)), cancellationToken);
        foreach (var point in points.Values)
            await SendAsync(socket, new WsOutgoingEnvelope<WsVerifyCheckCommand>(WsChannel.SysServer,
                new WsVerifyCheckCommand(WsCommand.VerifyCheck, point.VerifyTemplateId, point.Id)), cancellationToken);
        SubscribedPointsCount = points.Count;
        reporter.SubscriptionSetupCompleted(templates.Count, points.Count);
        return points;
    }

    private async Task VerifyAsync(ClientWebSocket socket, IReadOnlyDictionary<uint, VerifyPointInternal> points, WsVerifyRequest request,
        IPercoWebSocketReporter reporter, CancellationToken cancellationToken)
    {
        var started = Stopwatch.GetTimestamp();
        var userId = request.UserID ?? 0;
        reporter.VerifyRequestReceived(request.PointID, userId, request.Text);
        if (!points.TryGetValue(request.PointID, out var point))
        {
            reporter.VerifyRequestUnknownPoint(request.PointID, userId);
            return;
        }
        try
        {
            using var reporterContext = reportersFactory.Create<IVerifyMixReporter, PercoWebSocketService>();
            var verificationResult = await percoWebVerificationService.VerifyMixAsync(
                new VerificationEvent(point.Id, userId, point.ReaderDeviceId, point.ReaderDirection, request.EventType), reporterContext.Reporter, cancellationToken);
            var allow = verificationResult?.Result == Result.Ok;
            await SendAsync(socket, new WsOutgoingEnvelope<WsVerifyConfirm>(WsChannel.SysServer, new WsVerifyConfirm(WsCommand.VerifyConfirm,
                point.VerifyTemplateId, point.Id, request.QueryID, request.QueryCode, request.CardNumber, allow ? request.UserID : null, request.IsAutoConfirm)), cancellationToken);
            reporter.VerifyConfirmSent(point.Id, userId, allow, Stopwatch.GetElapsedTime(started).TotalSeconds);
        }
        catch (Exception exception) when (!cancellationToken.IsCancellationRequested)
        {
            reporter.UnknowException(exception);
        }
    }

    private async Task SendAsync<T>(ClientWebSocket socket, T message, CancellationToken cancellationToken)
    {
        await _sending.WaitAsync(cancellationToken);
        try
        {
            await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(message), WebSocketMessageType.Text, true, cancellationToken);
        }
        finally
        {
            _sending.Release();
        }
    }

    /// <summary>
    /// The next message; null once the server closes the socket.
    /// </summary>
    private static async Task<WsIncomingEnvelope?> ReceiveAsync(ClientWebSocket socket, CancellationToken cancellationToken)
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
        return JsonSerializer.Deserialize<WsIncomingEnvelope>(message.ToArray());
    }
}
