/*
 * Converts one video analytics packet into zero or more SDK analytics events. CreateEvents is the
 * entry point: CreateEvent looks up the packet's event type in the EventFactory table to build a
 * concrete event. It then stamps the event with a fresh id, a region, a timestamp and a frame, and
 * fills in type-specific fields from the packet's ExtraData payload, which is matched by its
 * runtime type. Fever and Femto events whose payload is missing are dropped. Temperature events
 * may also produce a derived no-mask event and a fever-alarm event that copy the base event's
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Play.Video;

namespace TelreRex.IntegrationV1.Channel;

public static class ChannelAnalyticsEventsFactory
{
    /// <summary>
    /// Lazy iterator: no work happens until the caller enumerates it, and each enumeration builds
    /// new events with new ids. It yields up to three events. For example, a TemperatureDetected
    /// packet with Alarm set to ALARM and HasFaceMask false yields the temperature event, then a
    /// NoFaceMaskEvent, then a FeverDetectedEvent, in that order. A packet whose event is dropped
    /// yields nothing.
    /// </summary>
    public static IEnumerable<AnalyticsEvent> CreateEvents(this VideoAnalyticsPacket vaPacket, Marker channelMarker, Marker serverMarker, TelreRexImage? image = default)
    {
        var ev = vaPacket.CreateEvent(channelMarker, serverMarker, image);
        if (ev is not null)
        {
            yield return ev;
        }

        // The derived events are built only after the base event has been fully populated, because
        // they copy its timestamp, region, frame, temperature and mask state.
        if (ev is TemperatureDetectedEvent te)
        {
            // Compares against false explicitly, so the no-mask event is emitted only when the
            // mask flag holds exactly false.
            if (te.HasFaceMask == false)
            {
                yield return GenerateFaceNoMaskEvent(te);
            }

            if (IsFever(te, vaPacket))
            {
                yield return GenerateFeverAlarmEvent(te);
            }
        }

        yield break;
    }

    /// <summary>
    /// The result depends only on the packet. It is true only for TemperatureDetected or
    /// TemperatureDetected2 packets whose Alarm equals ALARM; every other combination is false.
    /// </summary>
    static bool IsFever(TemperatureDetectedEvent ev, VideoAnalyticsPacket vaPacket)
    {
        return vaPacket.EventType switch
        {
            AnalyticsEventType.TemperatureDetected when vaPacket.Alarm == AlarmType.ALARM => true,
            AnalyticsEventType.TemperatureDetected2 when vaPacket.Alarm == AlarmType.ALARM => true,
            _ => false,
        };
    }

    /// <summary>
    /// The order is fixed: create from the table, then set id, region and timestamp, then set the
    /// default frame, then run the type-specific step. ApplyFeverData relies on Timestamp and
    /// Region already being set, and it may overwrite Frame and Region.
    /// </summary>
    static AnalyticsEvent? CreateEvent(this VideoAnalyticsPacket vaPacket, Marker channelMarker, Marker serverMarker, TelreRexImage? image = null)
    {
        // Returns null either when the table entry yields null (VideoMotionInit with isStart
        // false) or, indirectly, never for unknown types, which come back as UnknownAnalyticsEvent
        // instead.
        var ev = CreateEvent(vaPacket.EventType, vaPacket.IsStart, channelMarker);
        if (ev is null)
            return null;

        ev.ID = EventID();
        ev.ApplyBoundingBox(vaPacket);
        ev.Timestamp = vaPacket.Timestamp;

        // The packet's own image takes precedence over the caller's fallback image. If neither is
        // present, Frame stays null.
        var img = vaPacket.Image ?? image;
        ev.Frame = img is not null
            ? ImageConverter.ToVideoMessage(img, serverMarker)
            : null;

        // Only the first matching case runs. Event types not listed keep just the common fields
        // set above.
        switch (ev)
        {
            case FeverDetectedEvent feverDetectedEvent:
                if (!feverDetectedEvent.TrySetTemperatureFromFeverData(vaPacket))
                    return null; // drop broken/unparseable event
                break;

            case TemperatureDetectedEvent temperatureDetectedEvent:
                // Unlike the fever case, a temperature event without FeverData is still returned,
                // with its temperature left unset.
                temperatureDetectedEvent.ApplyFeverData(vaPacket, serverMarker);
                break;

            case TextIntegrationEvent textIntegrationEvent:
                // The packet's description bytes are decoded as UTF-8 into the event text.
                textIntegrationEvent.Text = vaPacket.DecodeDescriptionAs(Encoding.UTF8);
                break;

            case FemtoStatusEvent femtoStatusEvent:
                if (!femtoStatusEvent.TryApplyFemtoSensorData(vaPacket))
                    return null; // drop broken/unparseable event
                break;
        }

        return ev;
    }

    /// <summary>
    /// Region is always overwritten: it takes the packet's ExtraData when that is a RectangleF, and
    /// RectangleF.Empty otherwise. Because ExtraData holds a single object, a packet carrying
    /// FeverData or FemtoSensorData always gets an empty region here.
    /// </summary>
    static void ApplyBoundingBox(this AnalyticsEvent ev, VideoAnalyticsPacket packet)
    {
        // V1 sends region attached to the dynamic data!
        if (packet.ExtraData is RectangleF region)
        {
            ev.Region = region;
        }
        else
        {
            ev.Region = RectangleF.Empty;
        }
    }

    /// <summary>
    /// The derived event shares source, timestamp, region, frame and scene with the temperature
    /// event, but gets its own new id so the two are distinct messages.
    /// </summary>
    static AnalyticsEvent GenerateFaceNoMaskEvent(TemperatureDetectedEvent ev)
    {
        return new NoFaceMaskEvent(ev.Source, ev.OriginalSource)
        {
            ID = EventID(),
            Timestamp = ev.Timestamp,
            Region = ev.Region,
            Frame = ev.Frame,
            Scene = ev.Scene
        };
    }

    /// <summary>
    /// Besides the fields shared with the no-mask event, this copies temperature and mask state, so
    /// the alarm carries the reading that triggered it.
    /// </summary>
    static AnalyticsEvent GenerateFeverAlarmEvent(TemperatureDetectedEvent ev)
    {
        return new FeverDetectedEvent(ev.Source, ev.OriginalSource)
        {
            ID = EventID(),
            Timestamp = ev.Timestamp,

            Region = ev.Region,
            Frame = ev.Frame,
            Scene = ev.Scene,

            Temperature = ev.Temperature,
            HasFaceMask = ev.HasFaceMask
        };
    }

    /// <returns>
    /// <c>false</c> when the packet carries no FeverData payload — such an
    /// event is treated as broken and dropped rather than leaking a phantom
    /// 0 °C event onto the wire.
    /// </returns>
    static bool TrySetTemperatureFromFeverData(this FeverDetectedEvent ev, VideoAnalyticsPacket packet)
    {
        if (packet.ExtraData is not FeverData ext)
            return false;

        // The payload temperature is interpreted as degrees Celsius.
        ev.Temperature = Temperature.FromCelsius(ext.Temperature);
        return true;
    }

    /// <returns>
    /// <c>false</c> when the packet carries no FemtoSensorData payload.
    /// Such an event is treated as broken and dropped rather than leaking a
    /// phantom 0 °C / zero-valued sensor reading onto the wire.
    /// </returns>
    static bool TryApplyFemtoSensorData(this FemtoStatusEvent fse, VideoAnalyticsPacket vaPacket)
    {
        if (vaPacket.ExtraData is FemtoSensorData sensorData)
        {
            fse.Temperature = sensorData.Temperature;
            // The indices shift by one: payload Value0..Value3 land in event Value1..Value4.
            fse.Value1 = sensorData.Value0;
            fse.Value2 = sensorData.Value1;
            fse.Value3 = sensorData.Value2;
            fse.Value4 = sensorData.Value3;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing without FeverData, so Frame and Region keep the values set earlier in
    /// CreateEvent. With FeverData, it sets temperature and mask state and always replaces Frame
    /// with a JPEG built from the payload image bytes, even when the packet also carried an image.
    /// </summary>
    static void ApplyFeverData(this TemperatureDetectedEvent ev, VideoAnalyticsPacket packet, Marker serverMarker)
    {
        // V1 sends region attached to the dynamic data!
        if (packet.ExtraData is not FeverData ext)
        {
            return;
        }

        ev.Temperature = Temperature.FromCelsius(ext.Temperature);
        ev.HasFaceMask = ext.HasFaceMask;

        Crop? crop;
        try
        {
            RectangleF bbox = ext.BoundingBox;
            // A box with both width and height of at least 1 means no crop, and Region keeps its
            // earlier value. If either dimension is below 1 (for example 0.3 by 0.4, or 0.5 by 2),
            // a square crop 1.5 times the box is requested and Region becomes the box.
            if (bbox.Width >= 1f && bbox.Height >= 1f)
            {
                crop = null;
            }
            else
            {
                crop = new Crop
                {
                    Bounds = bbox,
                    SquareCrop = true,
                    ScaleFactor = 1.5f,
                };
                ev.Region = bbox;
            }
        }
        catch
        {
            // Image bounds lookup failed — fall through with no crop.
            crop = null;
        }

        // Encoded JPEG bytes go straight onto the wire via VideoMessageFactory.
        ev.Frame = ToJpegVideoMessage(
            serverMarker,
            packet.ChannelID,
            ev.Timestamp,
            ext.Image,
            crop);
    }

    /// <summary>
    /// Wraps raw JPEG bytes in a video message and stamps it with the channel, the server marker,
    /// the event timestamp and the optional crop. A null crop leaves the full image uncropped.
    /// </summary>
    static VideoMessage ToJpegVideoMessage(
        Marker serverMarker,
        int channelID,
        DateTime timestamp,
        byte[] imageBytes,
        Crop? crop)
    {
        var vm = VideoMessageFactory.CreateJpeg(imageBytes);

        vm.ChannelID = channelID;
        vm.Server = serverMarker;
        vm.Timestamp = timestamp;

        vm.Crop = crop;

        return vm;
    }

    /// <summary>
    /// Maps each packet event type to a constructor taking the marker and the start flag. Every
    /// entry passes the same marker as both source and original source. Only VideoMotionInit reads
    /// isStart, and it yields null when isStart is false. Several packet types share one event
    /// class; for example, IntrusionDetection, ObjectEnteredViaConnect and MotionStart all produce
    /// IntrusionEnteredEvent. Types absent from the table are handled by the fallback in
    /// CreateEvent.
    /// </summary>
    static readonly IReadOnlyDictionary<AnalyticsEventType, Func<Marker, bool, AnalyticsEvent?>> EventFactory = new Dictionary<AnalyticsEventType, Func<Marker, bool, AnalyticsEvent?>>
    {
        [AnalyticsEventType.Invalid] = (source, isStart) => new UnknownAnalyticsEvent(source, source),

        [AnalyticsEventType.InvalidSceneChange] = (source, isStart) => new LineCrossedInEvent(source, source),
        [AnalyticsEventType.LineCounterIn] = (source, isStart) => new LineCrossedInEvent(source, source),
        [AnalyticsEventType.LineCounterOut] = (source, isStart) => new LineCrossedOutEvent(source, source),

        [AnalyticsEventType.ObjectEnteredViaConnect] = (source, isStart) => new IntrusionEnteredEvent(source, source),
        [AnalyticsEventType.IntrusionDetection] = (source, isStart) => new IntrusionEnteredEvent(source, source),
        [AnalyticsEventType.IntrusionDetectionOut] = (source, isStart) => new IntrusionExitedEvent(source, source),
        [AnalyticsEventType.MotionStart] = (source, isStart) => new IntrusionEnteredEvent(source, source),

        [AnalyticsEventType.ObjectLeftViaConnect] = (source, isStart) => new ObjectLeftEvent(source, source),
        [AnalyticsEventType.LeftObject] = (source, isStart) => new ObjectLeftEvent(source, source),
        [AnalyticsEventType.RemovedObject] = (source, isStart) => new ObjectRemovedEvent(source, source),

        [AnalyticsEventType.SuspiciousAnomaliaFace] = (source, isStart) => new FaceDetectedEvent(source, source),

        [AnalyticsEventType.ObjectsCountedIn] = (source, isStart) => new CounterInEvent(source, source),

        [AnalyticsEventType.ObjectsAboveThreshold] = (source, isStart) => new SceneChangedEvent(source, source),
        [AnalyticsEventType.VideoDefocusingEvent] = (source, isStart) => new DefocusedEvent(source, source),
        [AnalyticsEventType.VideoFlashingEvent] = (source, isStart) => new FlashedEvent(source, source),
        [AnalyticsEventType.VideoDarkeningEvent] = (source, isStart) => new DarkenedEvent(source, source),

        [AnalyticsEventType.FireDetected] = (source, isStart) => new FireDetectedEvent(source, source),
        [AnalyticsEventType.SmokeDetected] = (source, isStart) => new SmokeDetectedEvent(source, source),

        [AnalyticsEventType.ObjectRetainedInterval] = (source, isStart) => new LoudSoundEvent(source, source),
        [AnalyticsEventType.VideoMotionDetection] = (source, isStart) => new LoiteringEvent(source, source),

        [AnalyticsEventType.MaskNotDetected] = (source, isStart) => new FaceHiddenDetectedEvent(source, source),

        [AnalyticsEventType.SlowObjectPassing] = (source, isStart) => new LowSpeedDetectedEvent(source, source),
        [AnalyticsEventType.FastObjectPassing] = (source, isStart) => new HighSpeedDetectedEvent(source, source),
        [AnalyticsEventType.IllegalPassing] = (source, isStart) => new WrongDirectionDetectedEvent(source, source),
        [AnalyticsEventType.MultipleCount] = (source, isStart) => new CounterInEvent(source, source),
        [AnalyticsEventType.MultileCountCaption] = (source, isStart) => new CounterOutEvent(source, source),

        [AnalyticsEventType.ObjectExitedViaDisconnect] = (source, isStart) => new InactiveAreaEvent(source, source),
        [AnalyticsEventType.ObjectReenteredViaConnect] = (source, isStart) => new ActiveAreaEvent(source, source),

        [AnalyticsEventType.PersonEnter] = (source, isStart) => new HumanAppearedEvent(source, source),
        [AnalyticsEventType.CarEntered] = (source, isStart) => new VehicleAppearedEvent(source, source),
        [AnalyticsEventType.MotobikeEntered] = (source, isStart) => new MotobikeAppearedEvent(source, source),
        [AnalyticsEventType.BikeEntered] = (source, isStart) => new BicycleAppearedEvent(source, source),
        [AnalyticsEventType.BusEntered] = (source, isStart) => new BusAppearedEvent(source, source),
        [AnalyticsEventType.TrainEntered] = (source, isStart) => new TrainAppearedEvent(source, source),
        [AnalyticsEventType.DogEntered] = (source, isStart) => new PetAppearedEvent(source, source),
        [AnalyticsEventType.PigeonEntered] = (source, isStart) => new BirdAppearedEvent(source, source),
        [AnalyticsEventType.TruckEntered] = (source, isStart) => new StockAppearedEvent(source, source),
        [AnalyticsEventType.PlaneEntered] = (source, isStart) => new AirplaneAppearedEvent(source, source),

        [AnalyticsEventType.NoMasksDetected] = (source, isStart) => new NoFaceMaskEvent(source, source),
        [AnalyticsEventType.NoHelmetsDetected] = (source, isStart) => new NoHardhatEvent(source, source),
        [AnalyticsEventType.NoVestsDetected] = (source, isStart) => new NoTopCoverallsEvent(source, source),
        [AnalyticsEventType.NoGlovesDetected] = (source, isStart) => new NoBottomCoverallsEvent(source, source),

        [AnalyticsEventType.HumanDanger] = (source, isStart) => new HumanInDangerEvent(source, source),

        [AnalyticsEventType.MaxObjectThresholdViolation] = (source, isStart) => new MaxObjectViolatedEvent(source, source),
        [AnalyticsEventType.DeviceActivating] = (source, isStart) => new DeviceActivatedEvent(source, source),
        [AnalyticsEventType.DeviceDeactivating] = (source, isStart) => new DeviceInactivatedEvent(source, source),
        [AnalyticsEventType.ObstacleAppearedSV1] = (source, isStart) => new ObstacleAppearedEvent(source, source),
        [AnalyticsEventType.ObstacleDisappearedSV1] = (source, isStart) => new ObstacleDisappearedEvent(source, source),
        [AnalyticsEventType.TemperatureDetected] = (source, isStart) => new TemperatureDetectedEvent(source, source),
        [AnalyticsEventType.TemperatureDetected2] = (source, isStart) => new TemperatureDetectedEvent(source, source),
        [AnalyticsEventType.FakeFaceDetect] = (source, isStart) => new FakeFaceDetectedEvent(source, source),
        [AnalyticsEventType.SmokingDetected] = (source, isStart) => new SmokingDetectedEvent(source, source),
        [AnalyticsEventType.TextIntegrationEvent] = (source, isStart) => new TextIntegrationEvent(source, source),

        [AnalyticsEventType.WeaponDetected] = (source, isStart) => new WeaponAppearedEvent(source, source),

        [AnalyticsEventType.VideoMotionInit] = (source, isStart) => isStart
            ? MotionEventBase.Create(source, source, isStart)
            : null,

        [AnalyticsEventType.DynamicRange] = (source, isStart) => new MaxVolumeViolatedEvent(source, source),
        [AnalyticsEventType.DynamicRangeExceedsThreshold] = (source, isStart) => new MinVolumeViolatedEvent(source, source),
        [AnalyticsEventType.ObjectAreaExceedin] = (source, isStart) => new MaxAreaViolatedEvent(source, source),
        [AnalyticsEventType.ObjectAreaLessThreshold] = (source, isStart) => new MinAreaViolatedEvent(source, source),
        [AnalyticsEventType.ObjectHeigthExceedin] = (source, isStart) => new MaxHeightViolatedEvent(source, source),
        [AnalyticsEventType.ObjectHeigthLessThreshold] = (source, isStart) => new MinHeightViolatedEvent(source, source),
        [AnalyticsEventType.EyeswinkDetected] = (source, isStart) => new GestureReactionEvent(source, source),
        [AnalyticsEventType.FemtoSensorInfo] = (source, isStart) => new FemtoStatusEvent(source, source),
        [AnalyticsEventType.FeverDetected] = (source, isStart) => new FeverDetectedEvent(source, source),

        [AnalyticsEventType.VideoStop] = (source, isStart) => new PoseDetectedEvent(source, source),
        [AnalyticsEventType.ObjectsSmallerThenThreshold] = (source, isStart) => new MinClassViolatedEvent(source, source),
        [AnalyticsEventType.ObjectsMoreThenThreshold] = (source, isStart) => new MaxClassViolatedEvent(source, source),

        [AnalyticsEventType.GlassesDetected] = (source, isStart) => new NoGlassesDetectedEvent(source, source),
        [AnalyticsEventType.RespiratorDetected] = (source, isStart) => new NoRespiratorDetectedEvent(source, source),
        [AnalyticsEventType.GlovesDetected] = (source, isStart) => new NoGlovesDetectedEvent(source, source),
        [AnalyticsEventType.BootsDetected] = (source, isStart) => new NoBootsDetectedEvent(source, source),

        [AnalyticsEventType.GasMaskDetected] = (source, isStart) => new NoGasMaskDetectedEvent(source, source),

        [AnalyticsEventType.BabushkaDetected] = (source, isStart) => new NoBabushkaDetectedEvent(source, source),
        [AnalyticsEventType.HeadphonesDetected] = (source, isStart) => new NoHeadphonesDetectedEvent(source, source),
        [AnalyticsEventType.HelmetDetected] = (source, isStart) => new NoHelmetDetectedEvent(source, source),
        [AnalyticsEventType.SafetyRopeDetected] = (source, isStart) => new NoSafetyRopeDetectedEvent(source, source),

        [AnalyticsEventType.DepthMap] = (source, isStart) => new DepthMapOneFrameEvent(source, source),

        [AnalyticsEventType.PhoneDetected] = (source, isStart) => new PhoneFoundEvent(source, source),
        [AnalyticsEventType.ClockDetected] = (source, isStart) => new KnifeFoundEvent(source, source),
        [AnalyticsEventType.GunDetected] = (source, isStart) => new GunFoundEvent(source, source),
        [AnalyticsEventType.StickDetected] = (source, isStart) => new StickFoundEvent(source, source),
        [AnalyticsEventType.ShockerDetected] = (source, isStart) => new ShockerFoundEvent(source, source),
        [AnalyticsEventType.SprayDetected] = (source, isStart) => new SprayFoundEvent(source, source),
        [AnalyticsEventType.BackpackDetected] = (source, isStart) => new BackpackFoundEvent(source, source),

        [AnalyticsEventType.ArmUnSafe] = (source, isStart) => new ArmUnsafeEvent(source, source),
        [AnalyticsEventType.LegUnSafe] = (source, isStart) => new LegUnsafeEvent(source, source),
        [AnalyticsEventType.HeadUnSafe] = (source, isStart) => new HeadUnsafeEvent(source, source),
        [AnalyticsEventType.BodyUnSafe] = (source, isStart) => new BodyUnsafeEvent(source, source),
    };

    /// <summary>
    /// Generate new message id
    /// </summary>
    static string EventID()
    {
        // A new random GUID in the default hyphenated 36-character form, so each event, including
        // derived ones, gets a distinct id.
        return Guid.NewGuid().ToString();
    }

    /// <summary>
    /// A key present in the table whose delegate returns null means the packet is dropped. A key
    /// absent from the table produces an UnknownAnalyticsEvent instead, the same class the Invalid
    /// entry builds.
    /// </summary>
    static AnalyticsEvent? CreateEvent(AnalyticsEventType analyticsEventType, bool isStart, Marker source)
    {
        if (EventFactory.TryGetValue(analyticsEventType, out var eventFactory))
        {
            // The null-conditional returns null rather than throwing if a table value is a null
            // delegate.
            return eventFactory?.Invoke(source, isStart);
        }

        return new UnknownAnalyticsEvent(source, source);
    }
}
