/*
 * A predicate that tells whether a given FrameResult matches.
 */
namespace TelreRex.Analytics.Core
{
    public interface IAutomationTrigger
    {
        bool Matches(FrameResult result);
    }
}
