/*
 * Deserializes a JSON object declared as AutomationTrigger into one concrete trigger class, chosen
 * by the object's TriggerType string. ReadJson buffers the whole object into a JObject, reads the
 * discriminator, and then hands that JObject and the same serializer back to Json.NET to populate
 * the chosen subclass. The strings it matches are class names produced by nameof, the same form
 * SdkAutomationTriggerWriteConverter stores in TriggerType when writing. Writing is switched off,
 * so this converter takes part only in reads.
 */
namespace TelreRex.Analytics.SDK.JsonConverters;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Turns a JSON object into one concrete AutomationTrigger subclass selected by name; a
/// discriminator that is null or not among the listed names produces a null result rather than an
/// exception, so code that receives the deserialized trigger has to allow for null.
/// </summary>
public class SdkAutomationTriggerReadConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        // Only the exact base type matches, not its subclasses, so the ToObject<T> calls below,
        // which reuse the same serializer, do not send the concrete types back into this converter
        // and recurse.
        return objectType == typeof(AutomationTrigger);
    }

    /// <summary>
    /// Json.NET does not call this while CanWrite is false; a direct call throws.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        => throw new NotSupportedException();

    /// <summary>
    /// JObject.Load expects the reader at the start of an object, so a JSON null or array here
    /// fails inside Load; existingValue is not used, and each call either builds a new instance or
    /// returns null.
    /// </summary>
    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        // Buffering the object lets TriggerType be found wherever it sits among the properties,
        // not only first, and Load consumes the object through its closing brace, leaving the
        // reader where Json.NET expects it after ReadJson returns.
        JObject jObject = JObject.Load(reader);

        // GetObject supplies the discriminator token; when it yields null, the whole trigger
        // deserializes to null.
        JToken? name = jObject.GetObject("TriggerType");
        // A token that is present but holds JSON null passes this check; Value<string>() then
        // gives null, which matches no named arm and also ends in null through the default arm.
        if(name == null)
            return null;

        #pragma warning disable REC0035
        // The switch compares exact, case-sensitive strings equal to the class names, so renaming
        // a trigger class changes the TriggerType value it accepts, and a new trigger class needs
        // its own arm here to be read. For example, {"TriggerType":"FlashTrigger", ...} becomes a
        // FlashTrigger. ToObject<T> receives the whole JObject, TriggerType included, and passing
        // serializer keeps its settings and other converters in effect for the subclass's
        // properties.
        return name.Value<string>() switch
        #pragma warning restore REC0035
        {
            nameof(PersonGroupTrigger) => jObject.ToObject<PersonGroupTrigger>(serializer),
            nameof(ExcludePersonGroupTrigger) => jObject.ToObject<ExcludePersonGroupTrigger>(serializer),
            nameof(PersonTrigger) => jObject.ToObject<PersonTrigger>(serializer),
            nameof(ExcludePersonGroupsTrigger) => jObject.ToObject<ExcludePersonGroupsTrigger>(serializer),
            nameof(NotRecognizedPersonTrigger) => jObject.ToObject<NotRecognizedPersonTrigger>(serializer),
            nameof(LineCrossedInTrigger) => jObject.ToObject<LineCrossedInTrigger>(serializer),
            nameof(LineCrossedOutTrigger) => jObject.ToObject<LineCrossedOutTrigger>(serializer),
            nameof(IntrusionEnteredTrigger) => jObject.ToObject<IntrusionEnteredTrigger>(serializer),
            nameof(IntrusionExitedTrigger) => jObject.ToObject<IntrusionExitedTrigger>(serializer),
            nameof(FaceDetectedTrigger) => jObject.ToObject<FaceDetectedTrigger>(serializer),
            nameof(FakeFaceDetectedTrigger) => jObject.ToObject<FakeFaceDetectedTrigger>(serializer),
            nameof(HumanDetectedTrigger) => jObject.ToObject<HumanDetectedTrigger>(serializer),
            nameof(ObjectDetectedTrigger) => jObject.ToObject<ObjectDetectedTrigger>(serializer),
            nameof(ObjectRemovedTrigger) => jObject.ToObject<ObjectRemovedTrigger>(serializer),
            nameof(ObjectLeftTrigger) => jObject.ToObject<ObjectLeftTrigger>(serializer),
            nameof(MaxTotalMassTrigger) => jObject.ToObject<MaxTotalMassTrigger>(serializer),
            nameof(MaxObjectsAmountTrigger) => jObject.ToObject<MaxObjectsAmountTrigger>(serializer),
            nameof(CounterInTrigger) => jObject.ToObject<CounterInTrigger>(serializer),
            nameof(CounterOutTrigger) => jObject.ToObject<CounterOutTrigger>(serializer),
            nameof(FireDetectedTrigger) => jObject.ToObject<FireDetectedTrigger>(serializer),
            nameof(SmokeDetectedTrigger) => jObject.ToObject<SmokeDetectedTrigger>(serializer),
            nameof(LoudSoundDetectedTrigger) => jObject.ToObject<LoudSoundDetectedTrigger>(serializer),
            nameof(LowSpeedTrigger) => jObject.ToObject<LowSpeedTrigger>(serializer),
            nameof(HighSpeedTrigger) => jObject.ToObject<HighSpeedTrigger>(serializer),
            nameof(WrongDirectionTrigger) => jObject.ToObject<WrongDirectionTrigger>(serializer),
            nameof(ZoneInactiveTrigger) => jObject.ToObject<ZoneInactiveTrigger>(serializer),
            nameof(ZoneActiveTrigger) => jObject.ToObject<ZoneActiveTrigger>(serializer),
            nameof(FaceHiddenTrigger) => jObject.ToObject<FaceHiddenTrigger>(serializer),
            nameof(CarGroupTrigger) => jObject.ToObject<CarGroupTrigger>(serializer),
            nameof(KnownCarsExcludingGroupsTrigger) => jObject.ToObject<KnownCarsExcludingGroupsTrigger>(serializer),
            nameof(AnyCarsExcludingGroupsTrigger) => jObject.ToObject<AnyCarsExcludingGroupsTrigger>(serializer),
            nameof(CarTrigger) => jObject.ToObject<CarTrigger>(serializer),
            nameof(CarFromCountryTrigger) => jObject.ToObject<CarFromCountryTrigger>(serializer),
            nameof(WagonNumberRecognizedTrigger) => jObject.ToObject<WagonNumberRecognizedTrigger>(serializer),
            nameof(NumberNotRecognizedTrigger) => jObject.ToObject<NumberNotRecognizedTrigger>(serializer),
            nameof(CarDetectedTrigger) => jObject.ToObject<CarDetectedTrigger>(serializer),
            nameof(NoFaceMaskTrigger) => jObject.ToObject<NoFaceMaskTrigger>(serializer),
            nameof(HardhatControlTrigger) => jObject.ToObject<HardhatControlTrigger>(serializer),
            nameof(HumanInDangerTrigger) => jObject.ToObject<HumanInDangerTrigger>(serializer),
            nameof(MaxObjectViolatedTrigger) => jObject.ToObject<MaxObjectViolatedTrigger>(serializer),
            nameof(MinObjectViolatedTrigger) => jObject.ToObject<MinObjectViolatedTrigger>(serializer),
            nameof(ObstacleAppearedTrigger) => jObject.ToObject<ObstacleAppearedTrigger>(serializer),
            nameof(ObstacleDisappearedTrigger) => jObject.ToObject<ObstacleDisappearedTrigger>(serializer),
            nameof(DeviceActivatedTrigger) => jObject.ToObject<DeviceActivatedTrigger>(serializer),
            nameof(DeviceInactivatedTrigger) => jObject.ToObject<DeviceInactivatedTrigger>(serializer),
            nameof(DefocusTrigger) => jObject.ToObject<DefocusTrigger>(serializer),
            nameof(FlashTrigger) => jObject.ToObject<FlashTrigger>(serializer),
            nameof(DarkenTrigger) => jObject.ToObject<DarkenTrigger>(serializer),
            nameof(ContainsWildcardTrigger) => jObject.ToObject<ContainsWildcardTrigger>(serializer),
            nameof(NotContainsWildcardTrigger) => jObject.ToObject<NotContainsWildcardTrigger>(serializer),
            nameof(MatchRegexTrigger) => jObject.ToObject<MatchRegexTrigger>(serializer),
            nameof(CodeNotFoundTrigger) => jObject.ToObject<CodeNotFoundTrigger>(serializer),
            nameof(SmokingDetectedTrigger) => jObject.ToObject<SmokingDetectedTrigger>(serializer),
            nameof(MotobikeDetectedTrigger) => jObject.ToObject<MotobikeDetectedTrigger>(serializer),
            nameof(BicycleDetectedTrigger) => jObject.ToObject<BicycleDetectedTrigger>(serializer),
            nameof(BusDetectedTrigger) => jObject.ToObject<BusDetectedTrigger>(serializer),
            nameof(TrainDetectedTrigger) => jObject.ToObject<TrainDetectedTrigger>(serializer),
            nameof(PetDetectedTrigger) => jObject.ToObject<PetDetectedTrigger>(serializer),
            nameof(BirdDetectedTrigger) => jObject.ToObject<BirdDetectedTrigger>(serializer),
            nameof(StockDetectedTrigger) => jObject.ToObject<StockDetectedTrigger>(serializer),
            nameof(AirplaneDetectedTrigger) => jObject.ToObject<AirplaneDetectedTrigger>(serializer),
            nameof(VehicleDetectedTrigger) => jObject.ToObject<VehicleDetectedTrigger>(serializer),
            nameof(NoHardhatDetectedTrigger) => jObject.ToObject<NoHardhatDetectedTrigger>(serializer),
            nameof(NoTopCoverallsTrigger) => jObject.ToObject<NoTopCoverallsTrigger>(serializer),
            nameof(NoBottomCoverallsTrigger) => jObject.ToObject<NoBottomCoverallsTrigger>(serializer),
            nameof(WeaponDetectedTrigger) => jObject.ToObject<WeaponDetectedTrigger>(serializer),
            nameof(MaxVolumeViolatedEventTrigger) => jObject.ToObject<MaxVolumeViolatedEventTrigger>(serializer),
            nameof(MinVolumeViolatedEventTrigger) => jObject.ToObject<MinVolumeViolatedEventTrigger>(serializer),
            nameof(MaxAreaViolatedEventTrigger) => jObject.ToObject<MaxAreaViolatedEventTrigger>(serializer),
            nameof(MinAreaViolatedEventTrigger) => jObject.ToObject<MinAreaViolatedEventTrigger>(serializer),
            nameof(MaxHeightViolatedEventTrigger) => jObject.ToObject<MaxHeightViolatedEventTrigger>(serializer),
            nameof(MinHeightViolatedEventTrigger) => jObject.ToObject<MinHeightViolatedEventTrigger>(serializer),
            nameof(GestureReactionEventTrigger) => jObject.ToObject<GestureReactionEventTrigger>(serializer),
            nameof(PoseDetectedEventTrigger) => jObject.ToObject<PoseDetectedEventTrigger>(serializer),
            nameof(MinClassViolatedEventTrigger) => jObject.ToObject<MinClassViolatedEventTrigger>(serializer),
            nameof(MaxClassViolatedEventTrigger) => jObject.ToObject<MaxClassViolatedEventTrigger>(serializer),
            nameof(HumanLoiteringEventTrigger) => jObject.ToObject<HumanLoiteringEventTrigger>(serializer),
            nameof(NoGlassesDetectedEventTrigger) => jObject.ToObject<NoGlassesDetectedEventTrigger>(serializer),
            nameof(NoRespiratorDetectedEventTrigger) => jObject.ToObject<NoRespiratorDetectedEventTrigger>(serializer),
            nameof(NoGlovesDetectedEventTrigger) => jObject.ToObject<NoGlovesDetectedEventTrigger>(serializer),
            nameof(NoBootsDetectedEventTrigger) => jObject.ToObject<NoBootsDetectedEventTrigger>(serializer),
            nameof(NoGasMaskDetectedEventTrigger) => jObject.ToObject<NoGasMaskDetectedEventTrigger>(serializer),
            nameof(NoBabushkaDetectedEventTrigger) => jObject.ToObject<NoBabushkaDetectedEventTrigger>(serializer),
            nameof(NoHeadphonesDetectedEventTrigger) => jObject.ToObject<NoHeadphonesDetectedEventTrigger>(serializer),
            nameof(NoHelmetDetectedEventTrigger) => jObject.ToObject<NoHelmetDetectedEventTrigger>(serializer),
            nameof(NoSafetyRopeDetectedEventTrigger) => jObject.ToObject<NoSafetyRopeDetectedEventTrigger>(serializer),
            nameof(NoCapDetectedEventTrigger) => jObject.ToObject<NoCapDetectedEventTrigger>(serializer),
            nameof(PhoneFoundEventTrigger) => jObject.ToObject<PhoneFoundEventTrigger>(serializer),
            nameof(KnifeFoundEventTrigger) => jObject.ToObject<KnifeFoundEventTrigger>(serializer),
            nameof(GunFoundEventTrigger) => jObject.ToObject<GunFoundEventTrigger>(serializer),
            nameof(StickFoundEventTrigger) => jObject.ToObject<StickFoundEventTrigger>(serializer),
            nameof(ShockerFoundEventTrigger) => jObject.ToObject<ShockerFoundEventTrigger>(serializer),
            nameof(SprayFoundEventTrigger) => jObject.ToObject<SprayFoundEventTrigger>(serializer),
            nameof(BackpackFoundEventTrigger) => jObject.ToObject<BackpackFoundEventTrigger>(serializer),
            nameof(ArmUnsafeEventTrigger) => jObject.ToObject<ArmUnsafeEventTrigger>(serializer),
            nameof(LegUnsafeEventTrigger) => jObject.ToObject<LegUnsafeEventTrigger>(serializer),
            nameof(HeadUnsafeEventTrigger) => jObject.ToObject<HeadUnsafeEventTrigger>(serializer),
            nameof(BodyUnsafeEventTrigger) => jObject.ToObject<BodyUnsafeEventTrigger>(serializer),
            nameof(SabotageDetectedEventTrigger) => jObject.ToObject<SabotageDetectedEventTrigger>(serializer),
            nameof(MotionEventTrigger) => jObject.ToObject<MotionEventTrigger>(serializer),
            nameof(ShiftDetectedEventTrigger) => jObject.ToObject<ShiftDetectedEventTrigger>(serializer),
            _ => null
        };
    }

    /// <summary>
    /// Json.NET checks these flags before calling ReadJson or WriteJson, so this instance is used
    /// only for reading, and writing falls to other converters or to default serialization.
    /// </summary>
    public override bool CanRead { get; } = true;
    public override bool CanWrite { get; } = false;
}
