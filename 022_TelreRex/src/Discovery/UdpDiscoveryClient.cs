/*
 * Finds servers on the local network by broadcasting a hello packet and collecting the UDP
 * replies; it can also broadcast a network-settings command. The constructor binds one socket to
 * port 7002 and fixes the target list and the hello bytes once, so later adapter changes are not
 * picked up. Discovery sends to every target, then reads replies on that socket until the time
 * window ends or the caller cancels. Failures to send, receive or parse end the run or skip the
 * reply quietly; they are not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Networking;
using TelreRex.Utils;

namespace TelreRex.Discovery;

internal sealed class UdpDiscoveryClient : IDisposable
{
    private const int ControlPort = 7000;   
    private const int BroadcastPort = 7002;
    [PublicAPI]
    
    public int DiscoveryPort { get; } = BroadcastPort;
        
    private readonly System.Net.Sockets.UdpClient _broadcaster;
    private readonly byte[] _discoverMessage;
    private readonly IReadOnlyList<IPEndPoint> _broadcastPoints;
        
    public UdpDiscoveryClient() {
        _broadcaster = BroadcastHelper.CreateBroadcastClient(BroadcastPort);
        _broadcastPoints = BroadcastHelper.GetAllPoints(BroadcastPort);
        _discoverMessage = GetDiscoverMessage();
    }

    [PublicAPI]
    public Task ConfigureAsync(
        string login, 
        string password, 
        string serverInn, 
        string ip, 
        string mask, 
        CancellationToken cancellationToken) 
    {
        var message = new ConfigureNetSettingsCommand(login, password, serverInn, ip, mask).Serialize(0);
        // Sent once to each target, with no wait for an answer.
        return SendMessageAsync(message, 1, cancellationToken);
    }

    public async Task DiscoverAsync(ServerDiscoverySettings settings, CancellationToken cancellationToken)
    {
        await foreach (var discoveredServer in DiscoverAsync(settings.DiscoverTime,
                           settings.RetryCount,
                           cancellationToken)
                           .ConfigureAwait(false))
        {
            settings.OnServerDiscovered?.Invoke(discoveredServer);
        }
    }

    public async IAsyncEnumerable<DiscoveredServer> DiscoverAsync(TimeSpan discoverTime,
        int retryCount,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        using var discoverTimeCancellationTokenSource = new CancellationTokenSource(discoverTime);
        // The linked token fires at the caller's cancellation or at the end of discoverTime,
        // whichever comes first. It bounds both the sends and the receive loop.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, discoverTimeCancellationTokenSource.Token);
        if (cts.IsCancellationRequested)
            yield break;

        try
        {
            await SendMessageAsync(_discoverMessage, retryCount, cts.Token).ConfigureAwait(false);
        }
        catch (Exception)
        {
            yield break;
        }

        do
        {
            System.Net.Sockets.UdpReceiveResult result;
            try 
            { 
                result = await _broadcaster.ReceiveAsync(cts.Token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Reaching the deadline makes ReceiveAsync throw, which here ends the sequence
                // normally. Closing the socket ends it the same way.
                yield break;
            }

            DiscoveredServer discoveredServer;
            try
            {
                discoveredServer = ParseResponse(result.Buffer);
            }
            catch (Exception)
            {
                // A reply with a bad header or an unparsable port is skipped. Replies are not
                // de-duplicated, so one server may be yielded more than once.
                continue;
            }

            if (discoveredServer != null)
                yield return discoveredServer;
        }
        while (!cts.IsCancellationRequested);
    }

    private Task SendMessageAsync(byte[] message, int sendCount, CancellationToken cancellationToken) {
        // WhenAny completes as soon as one target's loop ends; the loops for the other targets
        // keep running unobserved.
        return Task.WhenAny(_broadcastPoints.Select(endPoint => SendMessageToAsync(message, sendCount, endPoint, cancellationToken)));
    }

    private async Task SendMessageToAsync(
        byte[] message, 
        int sendCount, 
        IPEndPoint broadcastPoint,
        CancellationToken cancellationToken)
    {
        try
        {
            for (var i = 0; i < sendCount; ++i)
            {
                await _broadcaster.SendAsync(new(message), broadcastPoint, cancellationToken)
                    .ConfigureAwait(false);
            }
        }
        catch
        {
            // Игнорируем ошибку
        }
    }

    [NotNull]
    private static byte[] GetDiscoverMessage()
    {
        var message = new HelloCommand();
        return message.Serialize(0);
    }

    private static void CheckMagicSequence([NotNull] byte[] header)
    {
        if (!PacketConsts.IsMagicSequence(header))
            throw new NetworkProtocolException("MAGIC");
    }

    [CanBeNull]
    private static DiscoveredServer ParseResponse([NotNull] byte[] buffer) {
        // минимальный размер пакета
        const int MinMessageSize = 4 + 4 + 4 + 4;
            
        // A reply must be longer than its 16-byte header. The return code is read at offset 8 and
        // the size at offset 12, in machine byte order. The text runs from offset 16 to the end of
        // the buffer, not to the size value.
        if (buffer.Length <= MinMessageSize)
            return null;

        CheckMagicSequence(buffer);
            
        var returnCode = BitConverter.ToInt32(buffer, 8);
        var size = BitConverter.ToUInt32(buffer, 12);
            
        if (returnCode != 1 || size >= 239)
            return null;
            
        var text = TelreRexEncoding.Instance.GetString(buffer, 16, buffer.Length - 16);
        return ParseDiscoverResponse(text);
    }

    [CanBeNull]
    internal static DiscoveredServer ParseDiscoverResponse([NotNull] string response)
    {
        var tokenizer = new StringTokenizer(response);
        string host = null;
        string inn = null;
        ushort controlPort = ControlPort;
        string name = null;
        ushort? webPort = null;
        while(!tokenizer.IsDone)
        {
            var key = tokenizer.GetTokenOrReminder('=');
            string value;
            if (tokenizer.PeekNextChar() == '"') {
                tokenizer.GetToken('"');
                value = tokenizer.GetTokenOrReminder('"');
                tokenizer.TryGetToken(' ');
            }
            else
                value = tokenizer.GetTokenOrReminder(' ');

            switch (key)
            {
                case "host":
                    host = value;
                    break;
                case "inn":
                    inn = value;
                    break;
                case "port":
                    // The port defaults to 7000. An unparsable port throws, and the receive loop
                    // then skips the reply; a bad webport is simply ignored.
                    controlPort = ushort.Parse(value);
                    break;
                case "title":
                    name = TelreRexEncoding.ReencodeTo1251(value);
                    break;
                case "webport":
                    if (ushort.TryParse(value, out var portValue))
                        webPort = portValue;
                    break;
            }
        }

        // Unknown keys are ignored; only host and inn are required.
        if (host == null || inn == null)
            return null;
        return new DiscoveredServer(inn, host, controlPort, name, webPort);
    }

    public void Dispose() {
        _broadcaster.Close();
    }
}
