/*
 * Pairs a person gesture with a reaction kind; without a constructor, both start at their enum
 * defaults.
 */
namespace TelreRex.Analytics.SDK
{
    public class GestureReaction
    {
        public PersonGesture Gesture { get; set; }
        public ReactionKind Reaction { get; set; }
    }
}
