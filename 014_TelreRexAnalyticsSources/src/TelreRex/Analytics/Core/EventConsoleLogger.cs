/*
 * Writes one log line for each analytics event carried by a channel bus message. Process unwraps a
 * ChannelBusMessage and passes the frame timestamp and event list to LogEvents. LogEvents builds
 * per-kind detail text, looks up a readable name in the static EventTypeMap by the event's exact
 * runtime type, and prefixes a short object ID. Events whose type is missing from the map are
 * still logged, but as warnings showing only the raw type name.
 */
using System.Diagnostics;
using System.Drawing;
using Microsoft.Extensions.Logging;
// ReSharper disable PossiblyMistakenUseOfParamsMethod
// ReSharper disable ArrangeObjectCreationWhenTypeEvident

namespace TelreRex.Analytics.Core
{
    public class EventConsoleLogger : IFrameResultProcessor, IMessageProcessor<IBusMessage>
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Lookups here use GetType(), so a subclass of a listed event is not found and falls to
        /// the warning branch. A new event type needs an entry here to be logged at Information
        /// level.
        /// </summary>
        private static readonly Dictionary<Type, string> EventTypeMap = new Dictionary<Type, string>()
        {
            { typeof(MotionDetectedEvent), "Motion Detected" },
            { typeof(ObjectEnteredSceneEvent), "Entered scene" },
            { typeof(ObjectExitedSceneEvent), "Exited scene" },
            { typeof(ObjectLostFromSceneEvent), "Lost from scene" },
            { typeof(LineCrossedInEvent), "Line Crossed In" },
            { typeof(LineCrossedOutEvent), "Line Crossed Out" },
            { typeof(CounterInEvent), "Object counted (In)" },
            { typeof(CounterOutEvent), "Object counted (Out)" },
            { typeof(IntrusionEvent), "Intrusion (inside)" },
            { typeof(IntrusionEnteredEvent), "Intrusion (enter)" },
            { typeof(IntrusionExitedEvent), "Intrusion (exit)" },
            { typeof(ObjectLeftEvent), "Left object" },
            { typeof(ObjectRemovedEvent), "Removed object" },
            { typeof(DefocusedEvent), "Camera defocus detected" },
            { typeof(FlashedEvent), "Camera has been flashed" },
            { typeof(DarkenedEvent), "Camera has been darkened" },
            { typeof(LightsOffEvent), "Lights off detected" },
            { typeof(LightsOnEvent), "Lights on detected" },
            { typeof(LossOfVideoEvent), "Video loss detected" },
            { typeof(SceneChangedEvent), "Scene change detected (Tamper)" },
            { typeof(FireDetectedEvent), "Fire detected" },
            { typeof(SmokeDetectedEvent), "Smoke detected" },
            { typeof(LoudSoundDetectedEvent), "Loud Sound detected" },
            { typeof(LowSpeedEvent), "Low Speed" },
            { typeof(HighSpeedEvent), "High Speed" },
            { typeof(WrongDirectionEvent), "Wrong Direction" },
            { typeof(FaceDetectedEvent), "Face detected" },
            { typeof(FaceAppearedEvent), "Face appeared" },
            { typeof(FaceDisappearedEvent), "Face disappeared" },
            { typeof(ObstacleAppearedEvent), "Obstacle appearedEvent" },
            { typeof(ObstacleDisappearedEvent), "Obstacle disappearedEvent" },
            { typeof(SmokingDetectedEvent), "Smoking restriction violated" },
            { typeof(StoredCodeRecognizedEvent), "Graphics code has been detected" },
            { typeof(NoHardhatEvent), "Absen�e of hardhat has been detected" },
            { typeof(NoTopCoverallsEvent), "Absen�e of Top has been detected" },
            { typeof(NoBottomCoverallsEvent), "Absen�e of Bottom has been detected" },
            { typeof(MaxVolumeViolatedEvent), "MaxVolumeViolatedEvent" },
            { typeof(MinVolumeViolatedEvent), "MinVolumeViolatedEvent" },
            { typeof(MaxAreaViolatedEvent), "MaxAreaViolatedEvent" },
            { typeof(MinAreaViolatedEvent), "MinAreaViolatedEvent" },
            { typeof(MaxHeightViolatedEvent), "MaxHeightViolatedEvent" },
            { typeof(MinHeightViolatedEvent), "MinHeightViolatedEvent" },
            { typeof(GestureReactionEvent), "GestureReactionEvent" },
            { typeof(MinClassViolatedEvent), "MinClassViolatedEvent" },
            { typeof(MaxClassViolatedEvent), "MaxClassViolatedEvent" },
            { typeof(PoseDetectedEvent), "PoseDetectedEvent" },
            { typeof(HumanLoiteringEvent), "Human loitered" },
            { typeof(NoGlassesEvent), "NoGlassesDetectedEvent" },
            { typeof(NoRespiratorEvent), "NoRespiratorDetectedEvent" },
            { typeof(NoGlovesEvent), "NoGlovesDetectedEvent" },
            { typeof(NoBootsEvent), "NoBootsDetectedEvent" },
            { typeof(NoGasMaskEvent), "NoGasMaskDetectedEvent" },
            { typeof(NoBabushkaEvent), "NoBabushkaDetectedEvent" },
            { typeof(NoHeadphonesEvent), "NoHeadphonesDetectedEvent" },
            { typeof(NoHelmetEvent), "NoHelmetDetectedEvent" },
            { typeof(NoSafetyRopeEvent), "NoSafetyRopeDetectedEvent" },
            { typeof(NoCapEvent), "NoCapDetectedEvent" },
            { typeof(PhoneFoundEvent), "PhoneFoundEvent" },
            { typeof(KnifeFoundEvent), "KnifeFoundEvent" },
            { typeof(GunFoundEvent), "GunFoundEvent" },
            { typeof(StickFoundEvent), "StickFoundEvent" },
            { typeof(ShockerFoundEvent), "ShockerFoundEvent" },
            { typeof(SprayFoundEvent), "SprayFoundEvent" },
            { typeof(BackpackFoundEvent), "BackpackFoundEvent" },
            { typeof(ArmUnsafeEvent), "ArmUnsafeEvent" },
            { typeof(LegUnsafeEvent), "LegUnsafeEvent" },
            { typeof(HeadUnsafeEvent), "HeadUnsafeEvent" },
            { typeof(BodyUnsafeEvent), "BodyUnsafeEvent" },
            { typeof(LicensePlateRecognizedEvent), "LicensePlateRecognizedEvent" },
            { typeof(LicensePlateNotRecognizedEvent), "LicensePlateNotRecognizedEvent" },
            { typeof(SabotageDetectedEvent), "SabotageDetectedEvent" },
            { typeof(ShiftDetectedEvent), "ShiftDetectedEvent"}
        };

        /// <summary>
        /// The channel count is ignored, so capacity is always 10; InboundCapacity reads the same
        /// value.
        /// </summary>
        public int GetCalcInboundCapacity(int maxChannelsCount) => 10;
        public TimeSpan MinPostInterval => TimeSpan.Zero;

        public bool OnlyProcessedResults { get; } = true;

        public int InboundCapacity => GetCalcInboundCapacity(1);

        public void Process(IBusMessage message) => Process(message, () => { });

        public EventConsoleLogger(ILogger<EventConsoleLogger> logger)
        {
            // A null logger fails at construction rather than at the first logged event.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void Process(IBusMessage message, Action releaseMessage)
        {
            // releaseMessage is wrapped in a token that is disposed when this block exits. That
            // covers the early return for non-channel messages and any exception thrown while
            // logging.
            using (new DisposableToken(releaseMessage))
            {
                // Other bus message kinds carry no frame result here and are ignored.
                if (message is not ChannelBusMessage channelMessage)
                    return;
                
                var frameResult = channelMessage.FrameResult;
                LogEvents(frameResult.Timestamp, frameResult.Events);
            }
        }

        private void LogObjects(IEnumerable<AnalyticsObject> objects)
        {
        }

        /// <summary>
        /// currentTime is the frame's timestamp and is the reference for each FrameEvent's age.
        /// Null entries produce a warning instead of an exception, and every other event produces
        /// exactly one log line.
        /// </summary>
        private void LogEvents(DateTime currentTime, IEnumerable<AnalyticsEvent> events)
        {
            foreach (var anEvent in events)
            {
                if (anEvent == null)
                    _logger.LogWarning("NULL EVENT");
                else
                {
                    // Events that are not an ObjectRelatedEvent show NONE here.
                    var objID = ObjectID(anEvent);
                    var stateString = String.Empty;
                    
                    // C# runs the first case whose type matches. An event that fits several of
                    // these types gets only the first one's details, and one that fits none keeps
                    // an empty string.
                    switch (anEvent)
                    {
                        case LineEvent le: stateString = $" Rule #{le.LineID}";
                            break;
                        case AreaEvent ae: stateString = $" Rule #{ae.AreaID}";
                            break;
                        case ActivityEvent ae: stateString = $" Rule #{ae.ObjectNumber}";
                            break;
                        case Data3DViolatedEvent dve: stateString = $" Value: {dve.Value}";
                            break;
                        case GestureReactionEvent gre: stateString = $" Reaction: {gre.Reaction}";
                            break;
                        case ClassViolatedEvent cve: stateString = $" Value: {cve.Value} ClassType: {cve.ClassType}";
                            break;
                        case PoseDetectedEvent pde: stateString = $" Pose: {pde.Pose}";
                            break;
                        case HumanLoiteringEvent hle:
                            // Doubled braces print literal braces, so the box reads like BB =
                            // {X=10,Y=20,Width=30,Height=40}.
                            stateString = $" ObjectID: {hle.ObjectID}, AreaID: {hle.AreaID}, Time = {hle.LoiteringTime} ," +
                                          $" BB = {{X={hle.Region.X},Y={hle.Region.Y},Width={hle.Region.Width},Height={hle.Region.Height}}}";
                            break;
                        // P0 prints a fraction as a whole percentage, so 0.87 shows as 87 with the
                        // culture's percent sign. Unlike the earlier cases, these strings have no
                        // leading space.
                        case NoProtectiveEquipmentEvent npee: stateString = $"Confidence: {npee.NoEquipmentConfidence:P0}";
                            break;
                        case ItemFoundEvent ife: stateString = $"Confidence: {ife.ItemConfidence:P0}";
                            break;
                        case SafetyEvent sev: stateString = $"ZoneID: {sev.ZoneID}";
                            break;
                        case LicensePlateEvent lpe: stateString = $"Number: {lpe.Number}, Country: {lpe.Country}, Direction: {lpe.Direction}, Confidence: {lpe.Confidence}, Speed: {lpe.Speed}";
                            break;
                        case MotionDetectedEvent mde: stateString = $"ClassType: {mde.ClassType}, Confidence: {mde.ClassConfidence}";
                            break;
                        case ShiftDetectedEvent sde: stateString = $"IsEmpty = {sde.AnchorVector.IsEmpty}";
                            break;
                    }

                    var type = anEvent.GetType();

                    // Only mapped types get the friendly name, the detail text and the age suffix
                    // at Information level. Unmapped types log at Warning with the detail text
                    // dropped.
                    if (EventTypeMap.TryGetValue(type, out var typeName))
                    {
                        if (anEvent is FrameEvent frEvent)
                        {
                            // For example, a frame at 12:00:03.5 with EventTime 12:00:01.0 appends
                            // " 2.5sec ago". Equal times add nothing, and an event time later than
                            // the frame gives a negative value.
                            var diff = currentTime - frEvent.EventTime;
                            if (diff != TimeSpan.Zero)
                                stateString += $" {diff.TotalSeconds:F1}sec ago";
                            // Reached only inside the FrameEvent branch, so the person suffix
                            // needs the event to be both a FrameEvent and a FaceIdentifiedEvent.
                            // PersistentID is printed with the N format specifier.
                            if (anEvent is FaceIdentifiedEvent fe)
                                stateString += $" person = {fe.PersistentID:N}";
                        }
                        _logger.LogInformation($"Event:  {objID} \t{typeName}{stateString}.");
                    }
                    else
                        _logger.LogWarning("Event:  " + objID + " \t" + type.Name);
                }
            }
        }

        private void LogFace(FaceObject face)
        {
            PointF pt = face.BoundingBox.Location;
            int x = (int)(100.0 * pt.X);
            int y = (int)(100.0 * pt.Y);
            SizeF sz = face.BoundingBox.Size;
            int width = (int)(100.0 * sz.Width);
            int height = (int)(100.0 * sz.Height);

            var newID = ObjectID(face.ID);
            var fID = ObjectID(face.ObjectID.GetValueOrDefault());
            
            _logger.LogInformation($"|| {face.Confidence}%  {fID}   =>   {newID}   ({width}x{height}) at ({x}, {y})");
        }

        /// <summary>
        /// Only an ObjectRelatedEvent carries an object ID, which the matching overload below
        /// shortens.
        /// </summary>
        private static string ObjectID(AnalyticsEvent ev)
        {
            if (ev is ObjectRelatedEvent obj)
                return ObjectID(obj.ObjectID);
            
            return "NONE";
        }

        private static string ObjectID(AnalyticsObject obj) => ObjectID(obj.ID);
        /// <summary>
        /// The N format gives 32 hex digits without hyphens, and Substring(24, 8) keeps the last 8.
        /// An ID ending in 0a1b2c3d logs as 0a1b2c3d, so IDs sharing those final digits look
        /// identical in the log.
        /// </summary>
        private static string ObjectID(Guid id) => id.ToString("N").Substring(24, 8);

    }
}
