/*
 * Gives each safety-related event type its own trigger class. Every class here has an empty
 * primary constructor and no members of its own, so it only closes the generic
 * AnalyticsEventTrigger over one event type and takes all behavior from that base. Each event type
 * therefore gets a distinct trigger type.
 */
namespace TelreRex.Analytics.Core;

/// <summary>
/// The triggers through NoCapDetectedEventTrigger are closed over No…Event types. A new one follows
/// the same one-line pattern with its matching event type.
/// </summary>
public class NoGlassesDetectedEventTrigger() : AnalyticsEventTrigger<NoGlassesEvent>;

public class NoRespiratorDetectedEventTrigger() : AnalyticsEventTrigger<NoRespiratorEvent>;

public class NoGlovesDetectedEventTrigger() : AnalyticsEventTrigger<NoGlovesEvent>;

public class NoBootsDetectedEventTrigger() : AnalyticsEventTrigger<NoBootsEvent>;

public class NoGasMaskDetectedEventTrigger() : AnalyticsEventTrigger<NoGasMaskEvent>;

public class NoBabushkaDetectedEventTrigger() : AnalyticsEventTrigger<NoBabushkaEvent>;

public class NoHeadphonesDetectedEventTrigger() : AnalyticsEventTrigger<NoHeadphonesEvent>;

public class NoHelmetDetectedEventTrigger() : AnalyticsEventTrigger<NoHelmetEvent>;

public class NoSafetyRopeDetectedEventTrigger() : AnalyticsEventTrigger<NoSafetyRopeEvent>;

public class NoCapDetectedEventTrigger() : AnalyticsEventTrigger<NoCapEvent>;

/// <summary>
/// From here through BackpackFoundEventTrigger the triggers are closed over …FoundEvent types. The
/// four after that use …UnsafeEvent types.
/// </summary>
public class PhoneFoundEventTrigger() : AnalyticsEventTrigger<PhoneFoundEvent>;

public class KnifeFoundEventTrigger() : AnalyticsEventTrigger<KnifeFoundEvent>;

public class GunFoundEventTrigger() : AnalyticsEventTrigger<GunFoundEvent>;

public class StickFoundEventTrigger() : AnalyticsEventTrigger<StickFoundEvent>;

public class ShockerFoundEventTrigger() : AnalyticsEventTrigger<ShockerFoundEvent>;

public class SprayFoundEventTrigger() : AnalyticsEventTrigger<SprayFoundEvent>;

public class BackpackFoundEventTrigger() : AnalyticsEventTrigger<BackpackFoundEvent>;

public class ArmUnsafeEventTrigger() : AnalyticsEventTrigger<ArmUnsafeEvent>;

public class LegUnsafeEventTrigger() : AnalyticsEventTrigger<LegUnsafeEvent>;

public class HeadUnsafeEventTrigger() : AnalyticsEventTrigger<HeadUnsafeEvent>;

public class BodyUnsafeEventTrigger() : AnalyticsEventTrigger<BodyUnsafeEvent>;

public class CodeNotFoundTrigger() : AnalyticsEventTrigger<CodeNotFoundEvent>;
