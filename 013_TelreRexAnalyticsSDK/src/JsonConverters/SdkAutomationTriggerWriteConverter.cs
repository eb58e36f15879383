/*
 * Serializes a concrete AutomationTrigger subclass as a JSON object whose first property is
 * TriggerType, the class name that SdkAutomationTriggerReadConverter switches on when reading.
 * WriteJson looks up the runtime type in TypeMap, then serializes the value through the same
 * serializer with this converter temporarily taken out of its Converters list, and copies the
 * resulting properties after the discriminator. The converter is put back in a finally block, so
 * the serializer's list is restored even if serialization throws. Reading is switched off.
 */
namespace TelreRex.Analytics.SDK.JsonConverters;

using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Pairs with SdkAutomationTriggerReadConverter: the TriggerType string written here is the one
/// that converter maps back to a class.
/// </summary>
public class SdkAutomationTriggerWriteConverter : JsonConverter
{
    /// <summary>
    /// The runtime type is used, not the declared one, so a value held in an AutomationTrigger
    /// variable still gets its subclass name; a subclass missing from TypeMap is written with its
    /// properties but without TriggerType.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // ReSharper disable once SuggestVarOrType_Elsewhere
        Type valueType = value.GetType();

        JObject jObject = new JObject();
        // TypeMap is keyed by the exact runtime type and holds the class's simple name from
        // nameof, so renaming a class changes the string written. AddFirst puts the discriminator
        // ahead of the copied properties, giving for example {"TriggerType":"FlashTrigger",
        // ...FlashTrigger properties...}.
        if (TypeMap.TryGetValue(valueType, out string? triggerType))
            jObject.AddFirst(new JProperty("TriggerType", triggerType));

        // you must remove self, otherwise there will be a recursive call
        bool removed = serializer.Converters.Remove(this);
        // While the converter is out of the list, any nested AutomationTrigger subclasses inside
        // value are also serialized without it and so carry no TriggerType of their own.
        try
        {
            // FromObject with this serializer applies its settings and remaining converters; for
            // an ordinary object the token is a JObject whose children are its JProperty entries.
            JToken jToken = JToken.FromObject(value, serializer);
            // Each property is copied in after TriggerType; JObject rejects duplicate names, so a
            // subclass that itself serializes a property named TriggerType would collide with the
            // one added above.
            foreach (JToken jTokenChild in jToken.Children())
                jObject.Add(jTokenChild);
            // Nothing reaches the caller's writer before this point, so a failure while building
            // the object leaves the output untouched.
            jObject.WriteTo(writer);
        }
        finally
        {
            // The converter is added back only when Remove found it, so one that was not in the
            // list is not added; Add appends, so the converter can end up at a different position
            // in the list than before.
            if (removed)
                serializer.Converters.Add(this);
        }
    }

    /// <summary>
    /// Json.NET does not call this while CanRead is false; a direct call throws.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer) =>
        throw new NotSupportedException();

    public override bool CanConvert(Type objectType)
    {
        // AutomationTrigger itself is excluded; only types derived from it are accepted.
        if (objectType == typeof(AutomationTrigger))
            return false;

        // IsAssignableFrom also covers indirect subclasses, so a class deriving from another
        // trigger class is handled too, but it gets TriggerType only if it has its own exact entry
        // in TypeMap.
        return typeof(AutomationTrigger).IsAssignableFrom(objectType);
    }

    // This converter can only write
    public override bool CanRead { get; } = false;
    /// <summary>
    /// Json.NET checks CanWrite before calling WriteJson, and CanRead false keeps it from choosing
    /// this converter for deserialization.
    /// </summary>
    public override bool CanWrite { get; } = true;

    // ReSharper disable once RedundantNameQualifier
    private static readonly Dictionary<Type, string> TypeMap = new Dictionary<Type, string>
    {
        { typeof(PersonGroupTrigger),            nameof(PersonGroupTrigger) },
        { typeof(ExcludePersonGroupTrigger),     nameof(ExcludePersonGroupTrigger) },
        { typeof(ExcludePersonGroupsTrigger),    nameof(ExcludePersonGroupsTrigger) },
        { typeof(PersonTrigger),                 nameof(PersonTrigger) },
        { typeof(NotRecognizedPersonTrigger),    nameof(NotRecognizedPersonTrigger) },
        { typeof(LineCrossedInTrigger),          nameof(LineCrossedInTrigger) },
        { typeof(LineCrossedOutTrigger),         nameof(LineCrossedOutTrigger) },
        { typeof(IntrusionEnteredTrigger),       nameof(IntrusionEnteredTrigger) },
        { typeof(IntrusionExitedTrigger),        nameof(IntrusionExitedTrigger) },
        { typeof(FaceDetectedTrigger),           nameof(FaceDetectedTrigger) },
        { typeof(FakeFaceDetectedTrigger),       nameof(FakeFaceDetectedTrigger) },
        { typeof(HumanDetectedTrigger),          nameof(HumanDetectedTrigger) },
        { typeof(ObjectDetectedTrigger),         nameof(ObjectDetectedTrigger) },
        { typeof(ObjectRemovedTrigger),          nameof(ObjectRemovedTrigger) },
        { typeof(ObjectLeftTrigger),             nameof(ObjectLeftTrigger) },
        { typeof(CounterInTrigger),              nameof(CounterInTrigger) },
        { typeof(CounterOutTrigger),             nameof(CounterOutTrigger) },
        { typeof(FireDetectedTrigger),           nameof(FireDetectedTrigger) },
        { typeof(SmokeDetectedTrigger),          nameof(SmokeDetectedTrigger) },
        { typeof(LoudSoundDetectedTrigger),      nameof(LoudSoundDetectedTrigger) },
        { typeof(LowSpeedTrigger),               nameof(LowSpeedTrigger) },
        { typeof(HighSpeedTrigger),              nameof(HighSpeedTrigger) },
        { typeof(WrongDirectionTrigger),         nameof(WrongDirectionTrigger) },
        { typeof(ZoneInactiveTrigger),           nameof(ZoneInactiveTrigger) },
        { typeof(FaceHiddenTrigger),             nameof(FaceHiddenTrigger) },
        { typeof(CarTrigger),                    nameof(CarTrigger) },
        { typeof(WagonNumberRecognizedTrigger),  nameof(WagonNumberRecognizedTrigger) },
        { typeof(CarGroupTrigger),               nameof(CarGroupTrigger) },
        { typeof(KnownCarsExcludingGroupsTrigger), nameof(KnownCarsExcludingGroupsTrigger) },
        { typeof(AnyCarsExcludingGroupsTrigger), nameof(AnyCarsExcludingGroupsTrigger) },
        { typeof(CarDetectedTrigger),            nameof(CarDetectedTrigger) },
        { typeof(NumberNotRecognizedTrigger),    nameof(NumberNotRecognizedTrigger) },
        { typeof(CarFromCountryTrigger),         nameof(CarFromCountryTrigger) },
        { typeof(NoFaceMaskTrigger),             nameof(NoFaceMaskTrigger) },
        { typeof(HardhatControlTrigger),         nameof(HardhatControlTrigger) },
        { typeof(HumanInDangerTrigger),          nameof(HumanInDangerTrigger) },
        { typeof(MaxTotalMassTrigger),           nameof(MaxTotalMassTrigger) },
        { typeof(MaxObjectsAmountTrigger),       nameof(MaxObjectsAmountTrigger) },
        { typeof(MinObjectViolatedTrigger),      nameof(MinObjectViolatedTrigger) },
        { typeof(MaxObjectViolatedTrigger),      nameof(MaxObjectViolatedTrigger) },
        { typeof(ObstacleAppearedTrigger),       nameof(ObstacleAppearedTrigger) },
        { typeof(ObstacleDisappearedTrigger),    nameof(ObstacleDisappearedTrigger) },
        { typeof(DeviceActivatedTrigger),        nameof(DeviceActivatedTrigger) },
        { typeof(DeviceInactivatedTrigger),      nameof(DeviceInactivatedTrigger) },
        { typeof(DefocusTrigger),                nameof(DefocusTrigger) },
        { typeof(FlashTrigger),                  nameof(FlashTrigger) },
        { typeof(DarkenTrigger),                 nameof(DarkenTrigger) },
        { typeof(ContainsWildcardTrigger),       nameof(ContainsWildcardTrigger) },
        { typeof(NotContainsWildcardTrigger),    nameof(NotContainsWildcardTrigger) },
        { typeof(MatchRegexTrigger),             nameof(MatchRegexTrigger) },
        { typeof(CodeNotFoundTrigger),           nameof(CodeNotFoundTrigger) },
        { typeof(SmokingDetectedTrigger),        nameof(SmokingDetectedTrigger) },
        { typeof(MotobikeDetectedTrigger),       nameof(MotobikeDetectedTrigger) },
        { typeof(BicycleDetectedTrigger),        nameof(BicycleDetectedTrigger) },
        { typeof(BusDetectedTrigger),            nameof(BusDetectedTrigger) },
        { typeof(TrainDetectedTrigger),          nameof(TrainDetectedTrigger) },
        { typeof(PetDetectedTrigger),            nameof(PetDetectedTrigger) },
        { typeof(BirdDetectedTrigger),           nameof(BirdDetectedTrigger) },
        { typeof(StockDetectedTrigger),          nameof(StockDetectedTrigger) },
        { typeof(AirplaneDetectedTrigger),       nameof(AirplaneDetectedTrigger) },
        { typeof(VehicleDetectedTrigger),        nameof(VehicleDetectedTrigger) },
        { typeof(NoHardhatDetectedTrigger),      nameof(NoHardhatDetectedTrigger) },
        { typeof(NoTopCoverallsTrigger),         nameof(NoTopCoverallsTrigger) },
        { typeof(NoBottomCoverallsTrigger),      nameof(NoBottomCoverallsTrigger) },
        { typeof(WeaponDetectedTrigger),         nameof(WeaponDetectedTrigger) },
        { typeof(MaxVolumeViolatedEventTrigger), nameof(MaxVolumeViolatedEventTrigger) },
        { typeof(MinVolumeViolatedEventTrigger), nameof(MinVolumeViolatedEventTrigger) },
        { typeof(MaxAreaViolatedEventTrigger),   nameof(MaxAreaViolatedEventTrigger) },
        { typeof(MinAreaViolatedEventTrigger),   nameof(MinAreaViolatedEventTrigger) },
        { typeof(MaxHeightViolatedEventTrigger), nameof(MaxHeightViolatedEventTrigger) },
        { typeof(MinHeightViolatedEventTrigger), nameof(MinHeightViolatedEventTrigger) },
        { typeof(GestureReactionEventTrigger),   nameof(GestureReactionEventTrigger) },
        { typeof(MinClassViolatedEventTrigger),  nameof(MinClassViolatedEventTrigger) },
        { typeof(MaxClassViolatedEventTrigger),  nameof(MaxClassViolatedEventTrigger) },
        { typeof(PoseDetectedEventTrigger),      nameof(PoseDetectedEventTrigger) },
        { typeof(HumanLoiteringEventTrigger),    nameof(HumanLoiteringEventTrigger) },
        { typeof(NoGlassesDetectedEventTrigger), nameof(NoGlassesDetectedEventTrigger) },
        { typeof(NoRespiratorDetectedEventTrigger),  nameof(NoRespiratorDetectedEventTrigger) },
        { typeof(NoGlovesDetectedEventTrigger),  nameof(NoGlovesDetectedEventTrigger) },
        { typeof(NoBootsDetectedEventTrigger),   nameof(NoBootsDetectedEventTrigger) },
        { typeof(NoGasMaskDetectedEventTrigger), nameof(NoGasMaskDetectedEventTrigger) },
        { typeof(NoBabushkaDetectedEventTrigger),nameof(NoBabushkaDetectedEventTrigger) },
        { typeof(NoHeadphonesDetectedEventTrigger), nameof(NoHeadphonesDetectedEventTrigger) },
        { typeof(NoHelmetDetectedEventTrigger),  nameof(NoHelmetDetectedEventTrigger) },
        { typeof(NoSafetyRopeDetectedEventTrigger), nameof(NoSafetyRopeDetectedEventTrigger) },
        { typeof(NoCapDetectedEventTrigger),     nameof(NoCapDetectedEventTrigger) },
        { typeof(PhoneFoundEventTrigger),        nameof(PhoneFoundEventTrigger) },
        { typeof(KnifeFoundEventTrigger),        nameof(KnifeFoundEventTrigger) },
        { typeof(GunFoundEventTrigger),          nameof(GunFoundEventTrigger) },
        { typeof(StickFoundEventTrigger),        nameof(StickFoundEventTrigger) },
        { typeof(ShockerFoundEventTrigger),      nameof(ShockerFoundEventTrigger) },
        { typeof(SprayFoundEventTrigger),        nameof(SprayFoundEventTrigger) },
        { typeof(BackpackFoundEventTrigger),     nameof(BackpackFoundEventTrigger) },
        { typeof(ArmUnsafeEventTrigger),         nameof(ArmUnsafeEventTrigger) },
        { typeof(LegUnsafeEventTrigger),         nameof(LegUnsafeEventTrigger) },
        { typeof(HeadUnsafeEventTrigger),        nameof(HeadUnsafeEventTrigger) },
        { typeof(BodyUnsafeEventTrigger),        nameof(BodyUnsafeEventTrigger) },
        { typeof(SabotageDetectedEventTrigger),  nameof(SabotageDetectedEventTrigger) },
        { typeof(MotionEventTrigger),            nameof(MotionEventTrigger) },
        { typeof(ShiftDetectedEventTrigger),     nameof(ShiftDetectedEventTrigger) },
    };
}
