/*
 * Streams detector test results over a WebSocket and supplies the message helpers it uses.
 * WebSocketReader connects to the host's /ws/detectors/test endpoint and sends one JSON request
 * carrying the channel, credentials and object class filter. It then reads messages in pairs: a
 * JSON frame description followed by its image bytes, which are placed into the frame's Image.Data
 * before the callback runs. WebSocketEx reassembles fragmented incoming messages into one array,
 * deserializes JSON from UTF-8 bytes, and splits outgoing messages into fragments of at most 64
 * KiB.
 */
using System;
using System.Buffers;
using System.IO;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK {
    #region Types
    public class WebSocketAuthorization
    {
        /// <summary>
        /// Authorization scheme
        /// </summary>
        public string Scheme { get; set; }

        /// <summary>
        /// The user's login or <br />
        /// User session bearer base64 token
        /// </summary>
        public string Credentials { get; set; }
    }

    #endregion

    public class WebSocketReader : IDisposable {
        private readonly Uri _host;
        /// <summary>
        /// Built once from the credentials; its scheme and parameter are sent inside the first JSON
        /// message rather than as a header on the connect request.
        /// </summary>
        private readonly AuthenticationHeaderValue _header;
        /// <summary>
        /// A ClientWebSocket can connect only once, so each reader instance supports a single
        /// ReadAsync session.
        /// </summary>
        private readonly ClientWebSocket _webSocket = new ClientWebSocket();

        private readonly JsonSerializerSettings _jsonSerializerSettings = SdkJsonSettings.Create();

        [Obsolete("Use ctor with Bearer")]
        public WebSocketReader(Uri host, ServerUser user)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
            // Throws when user is null, and also when the helper returns no header for it.
            _header = (user != null ? BasicAuthentication.GetAuthenticationHeaderValue(user) : null)
                ?? throw new ArgumentNullException(nameof(user));
        }

        public WebSocketReader(Uri host, Bearer bearer)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _header = (bearer != null ? BearerAuthentication.GetAuthenticationHeaderValue(bearer) : null)
                ?? throw new ArgumentNullException(nameof(bearer));
        }
        
        private WebSocketAuthorization GetAuth() => new WebSocketAuthorization() {
            Scheme = _header.Scheme,
            Credentials = _header.Parameter
        };

        public async Task ReadAsync(
            int channelID,
            IncludeExcludeRule<ObjectClassType> objectFilter,
            Action<FrameResponseObject> onNewFrame,
            CancellationToken cancellationToken)
        {
            try {
                var uri = new UriBuilder(new Uri(_host, "/ws/detectors/test")) { Scheme = _host.Scheme is "https" or "wss" ? "wss" : "ws" }.Uri;
                await _webSocket.ConnectAsync(uri, cancellationToken).ConfigureAwait(false);
            
                var request = new RequestWithUserData() {
                    ChannelID = channelID,
                    Authorization = GetAuth(),
                    ObjectClassTypeFilter = objectFilter
                };

                // The request is sent before any receive, and it is the only message this reader
                // ever sends.
                await _webSocket.SendJsonMessageAsync(request, _jsonSerializerSettings, cancellationToken)
                    .ConfigureAwait(false);

                // One 64 KiB buffer is reused for every receive; ReceiveFullMessageAsync copies
                // its contents out, so earlier results are not overwritten.
                var buffer = new byte[1024 * 64];

                while (true) {
                    // Cancellation is checked here only between frame pairs; a cancel during a
                    // receive is left to ReceiveAsync, which was given the same token.
                    if (cancellationToken.IsCancellationRequested) break;

                    // Messages are taken to alternate text then image. The second receive is
                    // always consumed, so one pair is read per loop pass even when the frame is
                    // discarded.
                    var responseText  = await _webSocket.ReceiveFullMessageAsync(buffer, cancellationToken).ConfigureAwait(false);
                    var responseImage = await _webSocket.ReceiveFullMessageAsync(buffer, cancellationToken).ConfigureAwait(false);

                    var result = responseText.FromJson<FrameResponseObject>(_jsonSerializerSettings);
                    // A frame that deserializes to null or has no Image is dropped together with
                    // its image message. The callback runs on this loop, so a slow handler delays
                    // the next receive.
                    if (result?.Image != null) {
                        result.Image.Data = responseImage.Bytes;
                        onNewFrame.Invoke(result);
                    }
                }
            }
            finally {
                // Runs on cancellation and errors too; only an open socket is closed, and the caller's
                // token is not passed so the close cannot be cancelled by it.
                if (_webSocket.State == WebSocketState.Open || _webSocket.State == WebSocketState.CloseReceived)
                    await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Close connection",
                            CancellationToken.None)
                        .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Disposing does not send a close frame; the graceful close happens in ReadAsync's finally
        /// block.
        /// </summary>
        public void Dispose()
        {
            _webSocket.Dispose();
        }
    }

    public static class WebSocketEx {
        /// <summary>
        /// Receive a full message from the given WebSocket.
        /// Works asynchronously and does not use file buffering anywhere.
        /// Stops when the end of the message is received.
        /// </summary>
        public static async Task<(WebSocketReceiveResult Response, byte[] Bytes)> ReceiveFullMessageAsync(this WebSocket socket, byte[] buffer, CancellationToken cancellationToken)
        {
            // Each ReceiveAsync writes from the start of the buffer, so its Count bytes are copied
            // out before the next call. A 150 KiB message with the 64 KiB buffer needs at least
            // three receives.
            var segment = new ArraySegment<byte>(buffer);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                WebSocketReceiveResult response;
                do
                {
                    response = await socket.ReceiveAsync(segment, cancellationToken).ConfigureAwait(false);
                    memoryStream.Write(buffer, 0, response.Count);
                }
                while (!response.EndOfMessage);

                // Returns the last fragment's result, which carries the message type and any close
                // status, together with the bytes of all fragments.
                return (response, memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Deserializes to the specified type from the `Bytes` element
        /// </summary>
        /// <typeparam name="T">Type to which you need to deserialize</typeparam>
        /// <param name="response">Websocket answer</param>
        public static T FromJson<T>(
            this (WebSocketReceiveResult Response, byte[] Bytes) response,
            JsonSerializerSettings jsonSerializerSettings = null)
        {
            using (MemoryStream responseStream = new MemoryStream(response.Bytes, false)) {
                using (StreamReader readStream = new StreamReader(responseStream, DefaultEncoding)) {
                    using (JsonReader reader = new JsonTextReader(readStream)) {
                        // With null settings, CreateDefault applies only
                        // JsonConvert.DefaultSettings.
                        var serializer = JsonSerializer.CreateDefault(jsonSerializerSettings);
                        return serializer.Deserialize<T>(reader);
                    }
                }
            }
        }

        public static Task SendJsonMessageAsync(this WebSocket socket, object value, CancellationToken cancellationToken) 
            => socket.SendJsonMessageAsync(value, null, cancellationToken);

        public static async Task SendJsonMessageAsync(
            this WebSocket socket, 
            object value,
            JsonSerializerSettings jsonSerializerSettings,
            CancellationToken cancellationToken)
        {
            using (MemoryStream ms = new MemoryStream()) {
                // The writers must be disposed, which flushes them into ms, before the buffer is
                // read below.
                await using (StreamWriter textWriter = new StreamWriter(ms, DefaultEncoding)) {
                    using (JsonTextWriter jsonWriter = new JsonTextWriter(textWriter)) {
                        var serializer = JsonSerializer.CreateDefault(jsonSerializerSettings);
                        serializer.Serialize(jsonWriter, value);
                    }
                }
                
                // A parameterless MemoryStream exposes its buffer, so TryGetBuffer yields just the
                // written bytes without copying them.
                if (ms.TryGetBuffer(out var message)) {
                    await SendMessageAsync(socket, message, WebSocketMessageType.Text, cancellationToken).ConfigureAwait(false);
                }
            }
        }
        
        public static Task SendBinaryMessageAsync(this WebSocket socket, byte[] message, CancellationToken cancellationToken)
            => SendMessageAsync(socket, message, WebSocketMessageType.Binary, cancellationToken);

        public static Task SendBinaryMessageAsync(this WebSocket socket, ArraySegment<byte> message, CancellationToken cancellationToken)
            => SendMessageAsync(socket, message, WebSocketMessageType.Binary, cancellationToken);

        private static Task SendMessageAsync(WebSocket socket, byte[] message, WebSocketMessageType type, CancellationToken cancellationToken) 
            => SendMessageAsync(socket, new ArraySegment<byte>(message), type, cancellationToken);

        /// <summary>
        /// The method splits the message into 64 KB segments
        /// </summary>
        /// <param name="socket">Websocket</param>
        /// <param name="message">Sent data buffer</param>
        /// <param name="type">Message type</param>
        /// <returns><see cref="Task"/></returns>
        private static async Task SendMessageAsync(WebSocket socket, ArraySegment<byte> message, WebSocketMessageType type, CancellationToken cancellationToken) {
            // A 150,000-byte message goes out as 65,536, 65,536 and 18,928 bytes, with
            // endOfMessage set only on the last; an empty message sends no frame.
            int messageSize = 65536;
            int position = 0;
            while (position < message.Count) {
                int count = Math.Min(messageSize, (message.Count - position));

                var messageSegment = new ArraySegment<byte>(
                    message.Array,
                    message.Offset + position,
                    count);
                
                // Advancing position before the send lets the end-of-message flag be computed from
                // it.
                position += count;

                await socket.SendAsync(
                        messageSegment, 
                        type, 
                        position >= message.Count,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        public static Task SendTextMessageAsync(this WebSocket socket, string message, CancellationToken cancellationToken)
            => SendTextMessageAsync(socket, message, DefaultEncoding, cancellationToken);
        
        public static Task SendTextMessageAsync(this WebSocket socket, string message, Encoding encoding, CancellationToken cancellationToken)
        {
            var data = encoding.GetBytes(message);
            return SendMessageAsync(socket, data, WebSocketMessageType.Text, cancellationToken);
        }
        
        /// <summary>
        /// UTF-8 without a byte order mark, so sent JSON text starts directly with its first
        /// character.
        /// </summary>
        private static readonly Encoding DefaultEncoding = new UTF8Encoding(false);
    }
}
