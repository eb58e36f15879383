/*
 * Keeps a WebSocket open to the server's settings endpoint and hands each settings message to a
 * callback until cancellation. The constructor turns the bearer into an authorization header.
 * ReadAsync connects, sends that header's scheme and credentials as the first message, then
 * receives and deserializes messages in a loop. A ClientWebSocket can only be connected once, so
 * each instance supports a single ReadAsync run, and Dispose releases the socket.
 */
using System;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using TelreRex.Analytics.SDK.Http;

namespace TelreRex.Analytics.SDK
{
  public class RequestServerSettingsStream
  {
    public WebSocketAuthorization Authorization { get; set; }
  }

  public class ServerSettingsWebSocketReader : IDisposable
  {
    private readonly Uri _host;
    private readonly AuthenticationHeaderValue _header;

    private readonly ClientWebSocket _webSocket = new ClientWebSocket();
    private readonly JsonSerializerSettings _jsonSerializerSettings = SdkJsonSettings.Create();

    public ServerSettingsWebSocketReader(Uri host, Bearer bearer)
    {
      _host   = host ?? throw new ArgumentNullException(nameof(host));
      // A null bearer and a bearer for which no header is produced both end in
      // ArgumentNullException.
      _header = bearer != null ? BearerAuthentication.GetAuthenticationHeaderValue(bearer) : null;
      if (_header == null)
      {
        throw new ArgumentNullException(nameof(bearer));
      }
    }

    private WebSocketAuthorization GetAuth()
    {
      return new WebSocketAuthorization
      {
        Scheme      = _header.Scheme,
        Credentials = _header.Parameter
      };
    }

    public async Task ReadAsync(Action<BaseServerSettingsResponse> onNewSettings,
      CancellationToken                                             cancellationToken)
    {
      try
      {
        // The leading slash replaces any path on the host, and the scheme is swapped: an https or
        // wss host gets wss, and anything else, such as http, gets ws.
        var uri = new UriBuilder(new Uri(_host, "/ws/server/settings")) { Scheme = _host.Scheme is "https" or "wss" ? "wss" : "ws" }.Uri;

        await _webSocket.ConnectAsync(uri, cancellationToken)
          .ConfigureAwait(false);

        // Authorization travels in the first message after connecting rather than in the handshake
        // headers.
        var request = new RequestWithUserData
        {
          Authorization = GetAuth()
        };

        await _webSocket.SendJsonMessageAsync(request, _jsonSerializerSettings, cancellationToken)
          .ConfigureAwait(false);

        // One 64 KB buffer is reused for every receive in the loop.
        var buffer = new byte[64 * 1024];

        while (true)
        {
          // Cancellation is checked between messages; a receive already waiting is ended through
          // its token, which surfaces as an exception rather than this break.
          if (cancellationToken.IsCancellationRequested)
          {
            break;
          }

          var bytes    = await _webSocket.ReceiveFullMessageAsync(buffer, cancellationToken).ConfigureAwait(false);
          var response = WebSocketEx.FromJson<BaseServerSettingsResponse>(bytes, _jsonSerializerSettings);

          // The callback runs inside the loop, so the next message is not read until it returns;
          // an exception from it ends the loop and closes the socket.
          onNewSettings(response);
        }
      }
      finally
      {
        // Runs whether the loop ended by cancellation or by an exception, and only closes sockets
        // that are still open.
        if (_webSocket.State == WebSocketState.Open || _webSocket.State == WebSocketState.CloseReceived)
        {
          // CancellationToken.None lets the close handshake run even when the token that stopped
          // the loop is already cancelled.
          await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Close connection",
            CancellationToken.None).ConfigureAwait(false);
        }
      }
    }

    public void Dispose()
    {
      _webSocket.Dispose();
    }
  }
}
