using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core.Helpers;

/// <summary>
/// Turns an event of a domination (video server) event source into a detection event, or null
/// for events it skips.
/// </summary>
public interface IDominationEventParser : IMeldarixEventParser<DominationEventDTO>
{
}
