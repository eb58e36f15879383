namespace TelreRex.Client.SDK;

// The events of the object detectors: a class of object appeared, a person's face, the safety
// equipment a person lacks, unsafe postures and items found on a person.

public class HumanAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class VehicleAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class MotobikeAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class BicycleAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class BusAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class TrainAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class PetAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class BirdAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class StockAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class AirplaneAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class WeaponAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// An object of any class, found with Confidence percent.
/// </summary>
public class ObjectAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int Confidence { get; set; }
}

/// <summary>
/// A face, found with Confidence percent, with what the recognition made of it.
/// </summary>
public class FaceDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int Confidence { get; set; }

	public FaceRecognitionData Recognition { get; set; }

	public FaceEstimationData Estimation { get; set; }

	public FaceAttributesData Attributes { get; set; }
}

public class FaceNotIdentifiedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class FakeFaceDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class FaceHiddenDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class NoFaceMaskEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class NoHardhatEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class NoTopCoverallsEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class NoBottomCoverallsEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class NoGlassesDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoRespiratorDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoGlovesDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoBootsDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoGasMaskDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoBabushkaDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoHeadphonesDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoHelmetDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class NoSafetyRopeDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : NoEquipmentEvent(channelMarker, analyticsServerMarker);

public class ArmUnsafeEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class LegUnsafeEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class HeadUnsafeEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class BodyUnsafeEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// Found on a person with ItemConfidence percent.
/// </summary>
public class PhoneFoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int ItemConfidence { get; set; }
}

/// <summary>
/// Found on a person with ItemConfidence percent.
/// </summary>
public class KnifeFoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int ItemConfidence { get; set; }
}

/// <summary>
/// Found on a person with ItemConfidence percent.
/// </summary>
public class GunFoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int ItemConfidence { get; set; }
}

/// <summary>
/// Found on a person with ItemConfidence percent.
/// </summary>
public class StickFoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int ItemConfidence { get; set; }
}

/// <summary>
/// Found on a person with ItemConfidence percent.
/// </summary>
public class ShockerFoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int ItemConfidence { get; set; }
}

/// <summary>
/// Found on a person with ItemConfidence percent.
/// </summary>
public class SprayFoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int ItemConfidence { get; set; }
}

/// <summary>
/// Found on a person with ItemConfidence percent.
/// </summary>
public class BackpackFoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int ItemConfidence { get; set; }
}
