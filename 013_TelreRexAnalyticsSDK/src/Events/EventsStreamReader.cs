/*
 * Subscribes to a server's event stream: one POST carries a JSON filter, and the response is kept
 * open as multipart/x-mixed-replace and read part by part until it ends or is cancelled. Each
 * part's header lines are parsed into a MessageHeader. JSON parts become one of four event classes
 * chosen by the x-event-type header, and image parts are copied into a buffer and raised as
 * EventImage. Handlers run inline on the reading loop, so the next part is not read until they
 * return. A subclass replaces the per-image allocation with one growing buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK.Events
{
    /// <summary>
    /// Provides functions to retrieve events from TelreRex Server Event Service.<br/>
    /// Can receive different event types from the camera.
    /// </summary>
    public class EventsStreamReader
    {
        private const string EventsStreamRoutePrefix = "api/events/stream";

        /// <summary>
        /// Shared by request and response: it drops null filter properties from the request body
        /// and supplies the enum converters used when reading events.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new SdkEventTypesConverter(),
                new SdkServiceEventTypesConverter(),
                new SdkAlarmEventRealtimeTypesConverter(),
                new SdkObjectTypesConverter(),
                new SdkCompoundEventTypesConverter()
            }
        };

        private readonly Uri _fullAddress;
        private readonly AuthenticationHeaderValue _authenticationHeaderValue;
        private readonly EventsStreamFilter _eventsStreamFilter;

        public event EventHandler<ServiceEvent>?  ServiceEventReceived;
        public event EventHandler<AlarmEvent>?    AlarmEventReceived;
        public event EventHandler<AnalyticsEvent> EventReceived;
        public event EventHandler<EventImage>     EventImageReceived;
        public event EventHandler<CompoundEvent>? CompoundEventReceived;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="ipAddress">IP address of the TelreRex camera with the protocol and port specified (if different from default).</param>
        /// <param name="bearer">The authorization information gained as a result of server response on authentication query.</param>
        /// <param name="eventsStreamFilter">Filter used to specify which events should be included in the stream.</param>
        public EventsStreamReader(
            Uri            ipAddress,
            Bearer         bearer,
            EventsStreamFilter eventsStreamFilter) : this(ipAddress, BearerAuthentication.GetAuthenticationHeaderValue(bearer), eventsStreamFilter)
        {
        }
        
        /// <summary>
        /// All construction goes through here. A null address, header value or filter throws
        /// ArgumentNullException, and the stream URI is fixed for the reader's lifetime.
        /// </summary>
        private EventsStreamReader(
            Uri                        ipAddress,
            AuthenticationHeaderValue? authenticationHeaderValue,
            EventsStreamFilter         eventsStreamFilter)
        {
            if (ipAddress == null) throw new ArgumentNullException(nameof(ipAddress));

            _authenticationHeaderValue = authenticationHeaderValue ?? throw new ArgumentNullException(nameof(authenticationHeaderValue));

            _eventsStreamFilter = eventsStreamFilter ?? throw new ArgumentNullException(nameof(eventsStreamFilter));

            _fullAddress = new Uri(ipAddress, EventsStreamRoutePrefix);
        }

        /// <summary>
        /// Called once per image part with its Content-Length. ReadImageBody writes into the
        /// returned array from its Offset, so an override must return a segment of at least size
        /// bytes.
        /// </summary>
        protected virtual ArraySegment<byte> Allocate(int size) => new(new byte[size]);
        
        /// <summary>
        /// Each call builds its own request and HTTP client. It runs until a part yields no header
        /// lines or the token is cancelled. A response that is not multipart ends it at once
        /// without raising any event.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            using var requestMessage = CreateRequestMessage();

            using var httpClient = HttpMethods.CreateDefaultHttpClient();

            // ResponseHeadersRead lets the call return once the headers arrive instead of waiting
            // to buffer a body that never ends.
            using var responseMessage = await httpClient.SendAsync(
                requestMessage,
                HttpCompletionOption.ResponseHeadersRead,
                cancellationToken).ConfigureAwait(false);

            responseMessage.EnsureSuccessStatusCode();
            
            var header = ReadResponseHeaders(responseMessage);
            if (header.MediaType != "multipart/x-mixed-replace")
                return;

            await using var stream = await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);

            // Dispose the stream to unblock reading
            void CancellationTokenOnCancelled()
            {
                // Runs inside the token's callback, so exceptions are swallowed rather than passed
                // to whoever called Cancel.
                try
                {
                    stream.Dispose();
                }
                catch
                {
                    // ignored
                }
            }

            using var binaryReader = new BinaryReader(stream, encoding: Encoding.UTF8);
            // The synchronous reads below never see the token; disposing the stream from this
            // callback is what unblocks them, and the registration is removed when this block
            // exits.
            await using (cancellationToken.Register(CancellationTokenOnCancelled))
            {
                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var messageHeader = ReadMessageHeader(binaryReader);
                    // A header with nothing set, as when the first line read is null or empty,
                    // ends the loop normally.
                    if (messageHeader.IsEmpty)
                        return;
    
                    switch (messageHeader.ContentType)
                    {
                        case "application/json":
                        {
                            // Null for an unknown x-event-type or a null first line; then no
                            // branch matches and nothing is raised.
                            var body = ReadMessageBody(messageHeader, binaryReader);
                            if (body is AnalyticsEvent analyticsEvent)
                            {
                                EventReceived?.Invoke(this, analyticsEvent);
                            }
                            else if (body is ServiceEvent serviceEvent)
                            {
                                ServiceEventReceived?.Invoke(this, serviceEvent);
                            }
                            else if (body is AlarmEvent alarmEvent)
                            {
                                AlarmEventReceived?.Invoke(this, alarmEvent);
                            }
                            else if (body is CompoundEvent compoundEvent)
                            {
                                CompoundEventReceived?.Invoke(this, compoundEvent);
                            }
                        }
                            break;
                        case "application/x-heatmap":
                        case "image/jpeg":
                        {
                            // Passing Allocate as a delegate lets a subclass override decide where
                            // image bytes land.
                            var eventImage = ReadImage(messageHeader, binaryReader, Allocate);
                            EventImageReceived?.Invoke(this, eventImage);
                        }
                            break;
                        case "application/x-no-events":
                            // No events available from server - break to keep connection alive
                            break;
                        default:
                        {
                            // Unknown event type
                            // Skip and continue waiting for next events                                    
                        }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A fresh message is built for each start, since an HttpRequestMessage can be sent only
        /// once; the connection is asked to stay alive for the long stream.
        /// </summary>
        private HttpRequestMessage CreateRequestMessage()
        {
            var requestBody = JsonConvert.SerializeObject(_eventsStreamFilter, JsonSerializerSettings);
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, _fullAddress)
                                 {
                                     Content = new StringContent(requestBody, Encoding.UTF8, "application/json")
                                 };

            requestMessage.Headers.Connection.Clear();
            requestMessage.Headers.Connection.Add("keep-alive");
            requestMessage.Headers.Authorization = _authenticationHeaderValue;

            return requestMessage;
        }

        /// <summary>
        /// A missing image or scene header leaves the matching ID null.
        /// </summary>
        private static EventImage ReadImage(MessageHeader messageHeader, BinaryReader reader, Func<int, ArraySegment<byte>> allocator)
        {
            var data = ReadImageBody(messageHeader, reader, allocator);
            messageHeader.CustomHeaders.TryGetValue("image", out var imageIdStr);
            messageHeader.CustomHeaders.TryGetValue("scene", out var sceneIdStr);

            return new EventImage
                   {
                       MediaType = messageHeader.ContentType,
                       Data = data,
                       EventImageID = imageIdStr,
                       EventSceneImageID = sceneIdStr
                   };
        }

        /// <summary>
        /// Read may return fewer bytes than asked, so this loops: for a Content-Length of 1000 with
        /// reads of 600 and then 400, offset goes to 600 and then 1000 and nothing remains. If the
        /// stream ends early, the rest of the segment stays unfilled. A missing Content-Length
        /// gives an empty segment and no reads.
        /// </summary>
        private static ArraySegment<byte> ReadImageBody(MessageHeader messageHeader, BinaryReader reader, Func<int, ArraySegment<byte>> allocator)
        {
            var data = allocator(messageHeader.ContentLength);
            var contentLength = messageHeader.ContentLength;
            var offset = data.Offset;
            while (contentLength > 0)
            {
                int count = reader.Read(data.Array!, offset, contentLength);
                if (count <= 0)
                    break;
                offset += count;
                contentLength -= count;
            }
            return data;
        }

        /// <summary>
        /// Ignores Content-Length and reads a single line, so a JSON body must arrive on one line;
        /// a boundary marker attached to the end of that line is cut off before parsing.
        /// </summary>
        [return: MaybeNull]
        private static object ReadMessageBody(MessageHeader messageHeader, BinaryReader reader)
        {
            var str = BinaryReaderExtension.ReadLine(reader);
            if (str == null) return null; // We need to break the loop to wake up reader
            
            if (str.EndsWith("--telrerexboundary"))
                str = str.Substring(0, str.Length - "--telrerexboundary".Length);

            messageHeader.CustomHeaders.TryGetValue("x-event-type", out var eventType);   //Объекты, которые пришли
            // A part without this header is treated as an analytics event.
            eventType ??= "analytics";

            switch (eventType)
            {
                case "analytics":
                    return JsonConvert.DeserializeObject<AnalyticsEvent>(str, JsonSerializerSettings);
                case "service":
                    return JsonConvert.DeserializeObject<ServiceEvent>(str, JsonSerializerSettings);
                case "alarm":
                    return JsonConvert.DeserializeObject<AlarmEvent>(str, JsonSerializerSettings);
                case "compound":
                    return JsonConvert.DeserializeObject<CompoundEvent>(str, JsonSerializerSettings);
                default:
                    return null;
            }
        }

        private class ResponseHeader
        {
            public string MediaType { get; }

            /// <summary>
            /// Данные, используемые для обхода элементов ответа, обычно данные типа многочастного ответа.
            /// Но для изображений их нет
            /// </summary>
            public string BoundaryLevel { get; }

            public ResponseHeader(string mediaType, string boundaryLevel)
            {
                MediaType = mediaType;
                BoundaryLevel = boundaryLevel;
            }
        }

        private static ResponseHeader ReadResponseHeaders(HttpResponseMessage responseMessage)
        {
            var contentType = responseMessage.Content.Headers.ContentType;
            // The boundary is stored with a leading --, as delimiter lines carry it: boundary=abc
            // becomes --abc. When the parameter is absent the value stays null.
            string? boundaryLevel = contentType.Parameters.FirstOrDefault(i => i.Name == "boundary")?.Value;
            if (!string.IsNullOrEmpty(boundaryLevel))
                boundaryLevel = "--" + boundaryLevel;

            return new ResponseHeader(contentType.MediaType, boundaryLevel);
        }

        /// <summary>
        /// Reads lines until one is null, empty or a bare CRLF. Content-Type and Content-Length
        /// match case-sensitively with one space after the colon, and a negative or unparseable
        /// length leaves 0. Any other line is kept only if it splits on ':' into exactly two parts,
        /// so a boundary line is skipped and a value holding a colon is dropped. The first value
        /// for a key wins.
        /// </summary>
        [SuppressMessage("ReSharper", "StringLiteralTypo")]
        private static MessageHeader ReadMessageHeader(BinaryReader reader)
        {
            var header = new MessageHeader();
            while (true)
            {
                var strHeader = BinaryReaderExtension.ReadLine(reader);
                if (string.IsNullOrEmpty(strHeader) || strHeader == "\r\n")
                {
                    break;
                }

                if (strHeader.StartsWith("Content-Type: "))
                {
                    header.ContentType = strHeader.Substring("Content-Type: ".Length);
                }
                else if (strHeader.StartsWith("Content-Length: "))
                {
                    var contentLengthStr = strHeader.Substring("Content-Length: ".Length);
                    if (int.TryParse(contentLengthStr, out var s) && s >= 0)
                        header.ContentLength = s;
                }
                else
                {
                    var paramPair = strHeader.Split(':');
                    if (paramPair.Length == 2)
                    {
                        var key = paramPair[0].Trim();
                        var value = paramPair[1].Trim();
                        if (!header.CustomHeaders.ContainsKey(key))
                            header.CustomHeaders.Add(key, value);
                    }
                }
            }

            return header;
        }

        private class MessageHeader
        {
            public string? ContentType { get; set; }

            public int ContentLength { get; set; }

            /// <summary>
            /// True only when no header line set anything; StartAsync treats this as the end of the
            /// stream.
            /// </summary>
            public bool IsEmpty => ContentType == null && ContentLength == 0 && CustomHeaders.Count == 0;

            public Dictionary<string, string> CustomHeaders { get; } = new();
        }
    }

    /// <summary>
    /// This reads a stream as fast as possible, preventing big allocations
    /// </summary>
    public class LowMemoryAllocationEventsStreamReader : EventsStreamReader
    {
        /// <summary>
        /// One array is reused for every image this reader receives. The Data of an earlier
        /// EventImage points into it and is overwritten by the next image, so a handler that keeps
        /// image bytes must copy them before returning.
        /// </summary>
        private byte[]? _buffer;

        public LowMemoryAllocationEventsStreamReader(
            Uri                ipAddress,
            Bearer         bearer,
            EventsStreamFilter eventsStreamFilter) : base(ipAddress, bearer, eventsStreamFilter)
        {
        }

        /// <summary>
        /// Adds 30% headroom rounded down to a multiple of 16, never below size: 1000 becomes 1300
        /// and then 1296, while 10 becomes 13, then 0, and falls back to 10. Sizes whose 1.3x
        /// passes the int range wrap negative on the cast and also fall back to size.
        /// </summary>
        private static int GetReallocSize(int size)
        {
            var result = (int)(size * 13L / 10L);
            result /= 16;
            result *= 16;
            if (result < size)
                result = size;
            return result;
        }

        /// <summary>
        /// The buffer only grows, and is resized only when a part is larger than its current
        /// length. The segment always starts at 0 and is exactly size long.
        /// </summary>
        protected override ArraySegment<byte> Allocate(int size)
        {
            if (_buffer == null)
            {
                _buffer = new byte[GetReallocSize(size)];
            }
            else if (_buffer.Length < size)
            {
                Array.Resize(ref _buffer, GetReallocSize(size));
            }

            return new ArraySegment<byte>(_buffer, 0, size);
        }
    }
}
