/*
 * Object event for a kind of reaction. GestureReactionEvent adds the gesture and its confidence.
 */
namespace TelreRex.Analytics.Core
{
	public class ReactionEvent : ObjectRelatedEvent
	{
        public ReactionKind Reaction { get; set; }
    }

    public class GestureReactionEvent : ReactionEvent
    {
        public PersonGesture Gesture { get; set; }
        public float GestureConfidence { get; set; }
    }
}
