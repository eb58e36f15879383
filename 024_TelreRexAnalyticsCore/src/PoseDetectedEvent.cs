/*
 * Object event for a recognized person pose, together with its confidence.
 */
namespace TelreRex.Analytics.Core
{
    public class PoseDetectedEvent : ObjectRelatedEvent
    {
        public PersonPose Pose { get; set; }
        public float PoseConfidence { get; set; }
    }
}
