/*
 * Filters pose-detected events by one chosen pose class, compared by runtime type. Pose is not
 * serialized directly. OnSerializing saves its type name into _poseName through
 * PoseTypesConverter, and OnDeserialized looks that name up to reassign the matching instance from
 * KnownPosesTypes.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using System.Linq;
    using System.Runtime.Serialization;
    using TelreRex.Client.SDK;
    using TelreRex.Client.SDK.Events;

    [DataContract(Namespace = "")]
    class AlarmMonitorPoseDetectedEventType : AlarmMonitorAnalyticsEventType<PoseDetectedEvent>
    {
        #region Data Members

        [DataMember(Name = "Pose")]
        private string _poseName;

        private PoseDetectedClassType _pose;

        #endregion

        #region Data Properties

        [IgnoreDataMember]
        public PoseDetectedClassType Pose
        {
            get => _pose;
            set => SetProperty(ref _pose, value, nameof(Pose));
        }

        #endregion

        #region Life Circle

        public AlarmMonitorPoseDetectedEventType()
        {
            // The default is the PoseStandingDetectedClassType entry of the known list; First
            // throws if no such entry exists.
            Pose = KnownPosesTypes.PosesEventsClasses.First(x => x.GetType() == typeof(PoseStandingDetectedClassType));
        }

        #endregion

        #region Methods

        public override bool Matches(MarkerEvent markerEvent)
        {
            if (markerEvent is not PoseDetectedEvent poseDetected)
                return false;

            // An undefined pose never matches any event.
            if (Pose is PoseUndefinedDetectedClassType)
                return false;

            return Pose.GetType() == poseDetected.Pose.GetType();
        }

        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            _poseName = PoseTypesConverter.ToObjectName(Pose.GetType());
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            var poseType = PoseTypesConverter.ToObjectType(_poseName);

            // Data-contract deserialization skips constructors, so Pose is only restored here;
            // First throws when the stored name maps to no known instance.
            Pose = KnownPosesTypes.PosesEventsClasses.First(x => x.GetType() == poseType);
        }

        #endregion
    }
}
