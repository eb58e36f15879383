/*
 * Defines the event types raised on video frames and related services. FrameEvent adds a region
 * and an event time to the base event. ObjectRelatedEvent adds an object Guid with a class and a
 * confidence. Further abstract layers add a line ID, an area ID or a speed. Most concrete classes
 * add no members, so the class itself is the only data that sets them apart. Heat map events sit
 * on the service event branch instead, and they carry a data payload.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Drawing;
    using Newtonsoft.Json;

    public abstract class FrameEvent : AnalyticsEvent, IFrameEvent
    {
        /// <summary>
        /// Starts as the rectangle at 0,0 with width and height 1. An event whose region is never
        /// set keeps this unit rectangle rather than an empty one.
        /// </summary>
        private RectangleF _region = new RectangleF(0f, 0f, 1f, 1f);
        
        /// <summary>
        /// Plain wrapper over the field; it accepts any rectangle, including ones with zero or
        /// negative size.
        /// </summary>
        public RectangleF Region
        {
            get => _region;
            set => _region = value;
        }

        /// <summary>
        /// Holds default(DateTime), which is DateTime.MinValue, until it is set.
        /// </summary>
        public DateTime EventTime { get; set; }
    }

    public abstract class ObjectRelatedEvent : FrameEvent
    {
        /// <summary>
        /// Guid.Empty until set; nothing here checks that it is filled in.
        /// </summary>
        public Guid ObjectID { get; set; }

        public ObjectClassType ClassType { get; set; }

        /// <summary>
        /// Takes any float; no range is enforced.
        /// </summary>
        public float ClassConfidence { get; set; }
    }

    public abstract class AbnormalEvent : FrameEvent
    {
    }

    public class DefocusedEvent : AbnormalEvent
    {
    }

    public class FlashedEvent : AbnormalEvent
    {
    }

    public class DarkenedEvent : AbnormalEvent
    {
    }

    public class LightsOffEvent : AbnormalEvent
    {
    }

    public class LightsOnEvent : AbnormalEvent
    {
    }

    public class LossOfVideoEvent : AbnormalEvent
    {
    }

    public class SceneChangedEvent : AbnormalEvent
    {
    }

    public class FireDetectedEvent : FrameEvent
    {
    }

    public class SmokeDetectedEvent : FrameEvent
    {
    }

    public class LoudSoundDetectedEvent : FrameEvent
    {
    }

    /// <summary>
    /// Derives from FrameEvent directly, so it has a class type and confidence of its own but no
    /// object ID.
    /// </summary>
    public class MotionDetectedEvent : FrameEvent
    {
        public float Intensity { get; set; }

        public ObjectClassType ClassType { get; set; }

        public float ClassConfidence { get; set; }
    }

    public abstract class TrackingEvent : ObjectRelatedEvent
    {
    }

    public class ObjectEnteredSceneEvent : TrackingEvent
    {
    }

    public class ObjectLostFromSceneEvent : TrackingEvent
    {
    }

    public class ObjectExitedSceneEvent : TrackingEvent
    {
    }

    public class ObjectLeftEvent : ObjectRelatedEvent
    {
    }

    public class ObjectRemovedEvent : ObjectRelatedEvent
    {
    }

    /// <summary>
    /// Derives from ServiceEvent, not FrameEvent, so these events have no region or event time,
    /// only the Guid ID and the heat map data.
    /// </summary>
    public abstract class HeatMapEvent : ServiceEvent
    {
        public HeatMapData Data { get; set; }
    }

    /// <summary>
    /// Each store and update variant below adds nothing to HeatMapEvent and differs only by its
    /// class.
    /// </summary>
    public class HeatMapStoreEvent : HeatMapEvent
    {
    }

    public class HeatMapUpdateEvent : HeatMapEvent
    {
    }

    public class HeatMapStoreTrajectoryEvent : HeatMapEvent
    {
    }

    public class HeatMapUpdateTrajectoryEvent : HeatMapEvent
    {
    }

    public class HeatMapStoreFlowEvent : HeatMapEvent
    {   
    }

    public class HeatMapUpdateFlowEvent : HeatMapEvent
    {
    }

    /// <summary>
    /// LineCrossedEvent is concrete and has In and Out subclasses, so a type test for
    /// LineCrossedEvent also matches both directions.
    /// </summary>
    public abstract class LineEvent : ObjectRelatedEvent
    {
        public int LineID { get; set; }
    }
    
    public class LineCrossedEvent : LineEvent
    {
    }

    public class LineCrossedInEvent : LineCrossedEvent
    {
    }

    public class LineCrossedOutEvent : LineCrossedEvent
    {
    }

    /// <summary>
    /// The counter in and out classes add no members, so the direction is carried only by the
    /// class.
    /// </summary>
    public abstract class CounterEvent : ObjectRelatedEvent
    {
    }

    public class CounterInEvent : CounterEvent
    {
    }

    public class CounterOutEvent : CounterEvent
    {
    }

    /// <summary>
    /// IntrusionEnteredEvent and IntrusionExitedEvent derive from AreaEvent, not from
    /// IntrusionEvent, so a type test for IntrusionEvent matches neither of them.
    /// </summary>
    public abstract class AreaEvent : ObjectRelatedEvent
    {
        public int AreaID { get; set; }
    }

    public class IntrusionEvent : AreaEvent
    {
    }

    public class IntrusionEnteredEvent : AreaEvent
    {
    }

    public class IntrusionExitedEvent : AreaEvent
    {
    }

    public abstract class SpeedEvent : ObjectRelatedEvent
    {
        /// <summary>
        /// A plain float; this file fixes no unit and no range for it.
        /// </summary>
        public float Speed { get; set; }
    }
    
    public class LowSpeedEvent : SpeedEvent
    {
    }

    public class HighSpeedEvent : SpeedEvent
    {
    }

    public class WrongDirectionEvent : ObjectRelatedEvent
    {
        /// <summary>
        /// A public field rather than a property, unlike the other public members in this file; it
        /// defaults to the zero point.
        /// </summary>
        public PointF Direction;
    }

    /// <summary>
    /// The detected, appeared and disappeared classes that follow add no members; each adds only
    /// its own class name to ObjectRelatedEvent.
    /// </summary>
    public class FaceDetectedEvent : ObjectRelatedEvent
    {
    }

    public class FaceAppearedEvent : ObjectRelatedEvent
    {
    }

    public class FaceDisappearedEvent : ObjectRelatedEvent
    {
    }

    public class HumanDetectedEvent : ObjectRelatedEvent
    {
    }

    public class VehicleDetectedEvent : ObjectRelatedEvent
    {
    }
    
    public class MotobikeDetectedEvent : ObjectRelatedEvent
    {
    }
    
    public class BicycleDetectedEvent : ObjectRelatedEvent
    {
    }

    public class BusDetectedEvent : ObjectRelatedEvent
    {
    }

    public class TrainDetectedEvent : ObjectRelatedEvent
    {
    }

    public class PetDetectedEvent : ObjectRelatedEvent
    {
    }

    public class BirdDetectedEvent : ObjectRelatedEvent
    {
    }

    public class StockDetectedEvent : ObjectRelatedEvent
    {
    }

    public class AirplaneDetectedEvent : ObjectRelatedEvent
    {
    }

    public class HumanAppearedEvent : ObjectRelatedEvent
    {
    }

    public class HumanDisappearedEvent : ObjectRelatedEvent
    {
    }

    public class VehicleAppearedEvent : ObjectRelatedEvent
    {
    }

    public class VehicleDisappearedEvent : ObjectRelatedEvent
    {
    }

    public class MotobikeAppearedEvent : ObjectRelatedEvent
    {
    }

    public class MotobikeDisappearedEvent : ObjectRelatedEvent
    {
    }

    public class BicycleAppearedEvent : ObjectRelatedEvent
    {
    }

    public class BicycleDisappearedEvent : ObjectRelatedEvent
    {
    }

    public class BusAppearedEvent : ObjectRelatedEvent
    {
    }

    public class BusDisappearedEvent : ObjectRelatedEvent
    {
    }

    public class TrainAppearedEvent : ObjectRelatedEvent
    {
    }
}
