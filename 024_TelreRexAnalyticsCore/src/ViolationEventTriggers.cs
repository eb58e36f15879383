/*
 * Uses the same one-line pattern for violation, gesture, pose and loitering events, each closing
 * AnalyticsEventTrigger over one event type.
 */
namespace TelreRex.Analytics.Core;

public class MinAreaViolatedEventTrigger() : AnalyticsEventTrigger<MinAreaViolatedEvent>;

public class MaxHeightViolatedEventTrigger() : AnalyticsEventTrigger<MaxHeightViolatedEvent>;
public class MinHeightViolatedEventTrigger() : AnalyticsEventTrigger<MinHeightViolatedEvent> ;
public class GestureReactionEventTrigger() : AnalyticsEventTrigger<GestureReactionEvent>;

public class PoseDetectedEventTrigger() : AnalyticsEventTrigger<PoseDetectedEvent>;

public class MinClassViolatedEventTrigger() : AnalyticsEventTrigger<MinClassViolatedEvent>;
public class MaxClassViolatedEventTrigger() : AnalyticsEventTrigger<MaxClassViolatedEvent>;
/// <summary>
/// The empty braces act the same as the semicolon form above. Members added here would apply only
/// to this trigger.
/// </summary>
public class HumanLoiteringEventTrigger() : AnalyticsEventTrigger<HumanLoiteringEvent>
{

}
