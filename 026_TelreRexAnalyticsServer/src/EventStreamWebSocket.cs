/*
 * Alternative IEventStream that takes events from web socket frames: each frame's events are
 * wrapped, converted with AnalyticsEventConverter and raised one by one through NewEvent, with
 * failures raised through BadEvent.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;
using FrameResponseObject = TelreRex.Analytics.SDK.FrameResponseObject;

namespace TelreRex.AnalyticsServer
{
    internal partial class EventStreamWebSocket : IEventStream
    {
        private readonly AnalyticsEventConverter _eventConverter;
        private readonly WebSocketReader _webSocket;

        public EventStreamWebSocket(AnalyticsServer server, EventsStreamFilter filter)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));
            
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));

            // Servers whose API version supports it are reached with the bearer token; others get
            // a ServerUser built from two nulls.
            if (ServerFeatures.IsWebSocketByJwtSupported(server.ApiVersion))
            {
                _webSocket = new WebSocketReader(server.ServerUri, server.Bearer);
            }
            else
            {
                var userInfo = new ServerUser(null, null);
                _webSocket = new WebSocketReader(server.ServerUri, userInfo);
            }
            
            _eventConverter = new AnalyticsEventConverter(server);
        }

        public event EventHandler<AnalyticsEvent> NewEvent;
        public event EventHandler<Exception> BadEvent;

        private void WebSocket_FrameReceived(object sender, FrameResponseObject e)
        {
            // Events here are wrapped without attaching any images. A failure converting one event
            // is reported and the loop moves on to the rest of the frame; a null conversion result
            // is skipped.
            foreach (var receivedEvent in e.Events.Select(x => new ReceivedEvent(x)))
            {
                try
                {
                    var ev = _eventConverter.Convert(receivedEvent);
                    if (ev != null)
                        NewEvent?.Invoke(this, ev);
                }
                catch (Exception ex)
                {
                    BadEvent?.Invoke(this, ex);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
