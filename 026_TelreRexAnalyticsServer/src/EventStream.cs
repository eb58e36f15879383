/*
 * Wraps an SDK events stream reader for one analytics server and filter, turning each received SDK
 * event into a client AnalyticsEvent raised through NewEvent. RunAsync attaches handlers to the
 * reader, runs it until it finishes or is cancelled, and detaches them again. Service, alarm and
 * compound events are converted and raised at once. Plain analytics events that reference an
 * object or scene image are held in _lastReceivedEvent until the matching images arrive in later
 * image messages. Conversion failures of these assembled events are reported through BadEvent
 * instead of propagating into the reader.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Events;
using TelreRex.Client.SDK;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;
using AlarmEvent = TelreRex.Analytics.SDK.AlarmEvent;
using CompoundEvent = TelreRex.Analytics.SDK.CompoundEvent;

namespace TelreRex.AnalyticsServer
{
    internal class EventStream : IEventStream
    {
        private readonly EventsStreamReader _reader;
        private readonly AnalyticsEventConverter _eventConverter;

        /// <summary>
        /// Holds at most one event still waiting for its images; handlers swap it with
        /// Interlocked.Exchange, so a pending event is taken out by one handler at a time before
        /// being emitted or put back.
        /// </summary>
        private ReceivedEvent _lastReceivedEvent;

        private AnalyticsServer Server { get; }

        public EventStream(AnalyticsServer server, EventsStreamFilter filter)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            _reader = new LowMemoryAllocationEventsStreamReader(server.ServerUri, server.Bearer, filter);
            _eventConverter = new AnalyticsEventConverter(server);
        }

        public event EventHandler<AnalyticsEvent> NewEvent;
        public event EventHandler<Exception> BadEvent;

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // Handlers are attached only for the duration of one run; the finally block removes
            // them even when StartAsync throws or is cancelled, and the exception still reaches
            // the caller.
            _reader.ServiceEventReceived += OnServiceEventReceived;
            _reader.EventReceived += OnEventReceived;
            _reader.EventImageReceived += OnEventImageReceived;
            _reader.AlarmEventReceived += OnAlarmEventReceived;
            _reader.CompoundEventReceived += OnCompoundEventReceived;

            try
            {
                await _reader.StartAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                _reader.ServiceEventReceived -= OnServiceEventReceived;
                _reader.EventReceived -= OnEventReceived;
                _reader.EventImageReceived -= OnEventImageReceived;
                _reader.AlarmEventReceived -= OnAlarmEventReceived;
                _reader.CompoundEventReceived -= OnCompoundEventReceived;
            }
        }

        private void DebugLog(object obj)
        {
        }

        private void OnCompoundEventReceived(object sender, CompoundEvent compoundEvent)
        {
            DebugLog(compoundEvent);

            var ev = _eventConverter.Convert(compoundEvent);
            NewEvent?.Invoke(this, ev);
        }
        
        private void OnAlarmEventReceived(object sender, AlarmEvent alarmEvent)
        {
            DebugLog(alarmEvent);

            var ev = _eventConverter.Convert(alarmEvent);
            NewEvent?.Invoke(this, ev);
        }


        private void OnServiceEventReceived(object sender, ServiceEvent sdkEvent)
        {
            DebugLog(sdkEvent);

            var ev = _eventConverter.Convert(sdkEvent);
            NewEvent?.Invoke(this, ev);
        }

        private void OnEventReceived(object sender, TelreRex.Analytics.SDK.AnalyticsEvent sdkEvent)
        {
            DebugLog(sdkEvent);

            // An event with neither ImageID nor SceneID needs no image messages and can be emitted
            // right away.
            var isNoImages = sdkEvent.ImageID == null && sdkEvent.SceneID == null;
            var receivedEvent = new ReceivedEvent(sdkEvent);
            // Either way the previously pending event is taken out; it is replaced by this event
            // only when this event waits for images. Example: pending P with images incomplete and
            // a new event E with an ImageID arrive: E becomes pending and P is emitted below with
            // whatever images it had gathered.
            var lastEvent = isNoImages 
                ? Interlocked.Exchange(ref _lastReceivedEvent, null) 
                : Interlocked.Exchange(ref _lastReceivedEvent, receivedEvent);
            if (lastEvent != null)
            {
                OnEventAssembled(lastEvent);
            }

            // Emitted after the older pending event, so events keep their arrival order.
            if (isNoImages)
            {
                OnEventAssembled(receivedEvent);
            }
        }

        private void OnEventImageReceived(object sender, EventImage eventImage)
        {
            // Taking the pending event out keeps other handlers from emitting it meanwhile; an
            // image arriving with nothing pending is dropped.
            var storedLastEvent = Interlocked.Exchange(ref _lastReceivedEvent, null);
            if (storedLastEvent == null)
                return;

            var ev = storedLastEvent.Ev;
            // The image is built before its IDs are checked, then attached only to the slot whose
            // ID it matches: object image, scene image or both.
            var image = ImageHelper.GetImage(
                Server.Marker, 
                ev.ChannelID,
                ev.Timestamp,
                eventImage);
            
            if (ev.ImageID != null && eventImage.EventImageID != null && ev.ImageID == eventImage.EventImageID)
            {
                storedLastEvent.Object = image;
            }
            if (ev.SceneID != null && eventImage.EventSceneImageID != null && ev.SceneID == eventImage.EventSceneImageID)
            {
                storedLastEvent.Scene = image;
            }

            // Example: an event with ImageID A and SceneID B; image A sets Object, Scene is still
            // missing, so the event is put back; a later image B sets Scene and the event is
            // emitted.
            var objectImageNotLoaded = ev.ImageID != null && storedLastEvent.Object == null;
            var sceneImageNotLoaded = ev.SceneID != null && storedLastEvent.Scene == null;
            if (!(objectImageNotLoaded || sceneImageNotLoaded))
            {
                OnEventAssembled(storedLastEvent);
                return;
            }

            // Puts the still incomplete event back to wait for its remaining image.
            Interlocked.Exchange(ref _lastReceivedEvent, storedLastEvent);
        }

        /// <summary>
        /// Final step for plain analytics events: a null conversion result is dropped silently, and
        /// any exception from conversion or from a NewEvent handler goes to BadEvent.
        /// </summary>
        private void OnEventAssembled(ReceivedEvent srcEvent)
        {
            try
            {
                var ev = _eventConverter.Convert(srcEvent);
                if (ev != null)
                    NewEvent?.Invoke(this, ev);
            }
            catch (Exception ex)
            {
                BadEvent?.Invoke(this, ex);
            }
        }

        public void Dispose()
        {
        }
    }
}
