/*
 * Maps analytics module instances to Russian display text and to the event types each module can
 * raise, all as extension methods on AnalyticsModule. The two text methods look up the module's
 * exact runtime type in a static dictionary and fall back to the CLR class name when there is no
 * entry. The event-type method instead uses a type-pattern switch, which also matches derived
 * types. Both dictionaries are built once, by static field initializers, when the class is first
 * used, and every call shares them.
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Controls;

public static class AnalyticsNames
{
    /// <summary>
    /// Display names keyed by exact module type. Being private to this non-partial class, it is
    /// read only by GetModuleName, and any type missing here is reported by its CLR name instead.
    /// </summary>
    private static readonly Dictionary<Type, string> ModuleNames = new();
    
    /// <summary>
    /// Labels for each module's show-events toggle, keyed by exact runtime type. A subclass that is
    /// not listed falls back to its class name even if its base type has a label, which is why Rc
    /// variants carry their own entries, often with the same text. The indexer-style initializer
    /// assigns entries in order, so a key set twice keeps the later value rather than throwing.
    /// CoverallsControlDetectorModule is set twice, so the label stored for it is the second one.
    /// </summary>
    private static readonly Dictionary<Type, string> ToggleModuleEvents = new()
    { 
        [typeof(HeatmapModule)] = "Показывать тепловую карту",
        [typeof(FaceRecognitionModule)] = "Показывать ФИО распознавания лиц",
        [typeof(IntrusionDetectorModule)] = "Показывать вход/выход в зону",
        [typeof(RcIntrusionDetectorModule)] = "Показывать вход/выход в зону",
        [typeof(CrossLineDetectorModule)] = "Показывать события пересечения линий",
        [typeof(RcCrossLineDetectorModule)] = "Показывать события пересечения линий",
        [typeof(FireDetectorModule)] = "Показывать события возгорания",
        [typeof(RcFireDetectorModule)] = "Показывать события возгорания",
        [typeof(SmokeDetectorModule)] = "Показывать события задымления",
        [typeof(RcSmokeDetectorModule)] = "Показывать события задымления",
        [typeof(ObjectLeftDetectorModule)] = "Показывать события оставленных/забранных предметов",
        [typeof(ObjectRemovedDetectorModule)] = "Показывать события забранных предметов",
        [typeof(SpeedDirectionModule)] = "Показывать события высокой/низкой скорости, неправильного направления",
        [typeof(FaceDetectorModule)] = "Показывать определение лиц",
        [typeof(FaceHidingDetectorModule)] = "Показывать скрытие лиц",
        [typeof(MotionDetectorModule)] = "Показывать события движения",
        [typeof(SabotageDetectorModule)] = "Показывать события саботажа",
        [typeof(PeopleCounterModule)] = "Показывать события подсчёта посетителей",
        [typeof(RcPeopleCounterModule)] = "Показывать события подсчёта посетителей",
        [typeof(LoudSoundDetectorModule)] = "Показывать события громкого звука",
        [typeof(LicensePlateRecognitionModule)] = "Показывать автономера",
        [typeof(WagonRecognitionModule)] = "Показывать номера вагонов",
        [typeof(HumanDetectorModule)] = "Показывать события обнаружения человека",
        [typeof(ObjectDetectorModule)] = "Показывать события обнаружения объекта",
        [typeof(ActivityDetectorModule)] = "Показывать события отсутствия активности",
        [typeof(PersonalControlDetectorModule)] = "Показывать события отсутствия маски",
        [typeof(HardhatControlDetectorModule)] = "Показывать события детектора каски",
        [typeof(RoomControlDetectorModule)] = "Показывать события нарушения технологической планировки",
         [typeof(RoomControl3DDetectorModule)] = "Показывать события нарушения технологической планировки 3D",
         [typeof(DeviceControlDetectorModule)] = "Показывать события активности оборудования",
         [typeof(ZoneControlDetectorModule)] = "Показывать события опасной зоны",
        [typeof(CodeDetectorModule)] = "Показывать события обнаружения графических кодов",
        [typeof(ObjectClassDetectorModule)] = "Показывать события обнаружения класса объекта",
        [typeof(Volume3DModule)] = "Показывать события контроля объемов",
        [typeof(WeaponDetectorModule)] = "Показывать события оружия",
        [typeof(RcWeaponDetectorModule)] = "Показывать события оружия",
        [typeof(GestureReactionModule)] = "Показывать события детектора жестов",
        [typeof(CoverallsControlDetectorModule)] = "Показывать события детектора спецодежды",
        [typeof(PoseDetectorModule)] = "Показывать события обнаружения поз",
        [typeof(CoverallsControlDetectorModule)] = "Показывать события обнаружения человека без спецодежды",
        [typeof(MultiObjectCounterModule)] = "Показывать события мультикамерного подсчета объектов",
        [typeof(LoiteringDetectorModule)] = "Показывать события праздношатания",
        [typeof(EquipmentDetectorModule)] = "Показывать события отсутствия СИЗ",
        [typeof(ItemsDetectorModule)] = "Показывать события обнаружения опасных предметов",
        [typeof(SafetyDetectorModule)] = "Показывать события нарушения безопасности персонала"
    };
    
    /// <summary>
    /// Being an extension method, this can be called on a null reference, so it returns null
    /// instead of failing. Otherwise it returns the ModuleNames entry for the exact runtime type,
    /// or that type's simple Name when no entry exists. For example, a module whose type has no
    /// entry yields its bare class name, without the namespace.
    /// </summary>
    public static string? GetModuleName(this AnalyticsModule? module)
    {
        // This check must come before GetType, which would throw on a null reference.
        if (module is null)
        {
            return null;
        }

        // GetType gives the runtime type, so a derived module is looked up under its own type, not
        // the base type the caller declared.
        var type = module.GetType();

        if (ModuleNames.TryGetValue(type, out var data))
        {
            return data;
        }

        return type.Name;
    }

    /// <summary>
    /// Same null and fallback rules as GetModuleName, but against ToggleModuleEvents. A
    /// FireDetectorModule instance returns its fire-events label. A SmokingControlModule, which has
    /// an event list below but no toggle entry, returns "SmokingControlModule".
    /// </summary>
    public static string? GetToggleModuleEvents(this AnalyticsModule? module)
    {
        if (module is null)
        {
            return null;
        }

        var type = module.GetType();

        if (ToggleModuleEvents.TryGetValue(type, out var data))
        {
            return data;
        }

        return type.Name;
    }

    /// <summary>
    /// Arms are tested top to bottom, and a type pattern also matches subclasses, so the first arm
    /// whose type the module is, or derives from, decides the result. A null module matches no type
    /// pattern and, like any unlisted type, reaches the discard arm and gets an empty list. Each
    /// non-empty result is a newly built array. The empty case returns the shared Array.Empty
    /// instance.
    /// </summary>
    public static IReadOnlyList<Type> GetAnalyticsEventTypes(this AnalyticsModule? analyticsModule)
    {
        // ObjectLeftDetectorModule and ObjectRemovedDetectorModule both report the left and
        // removed pair. Some event types, such as HumanAppearedEvent and the room-control obstacle
        // events, appear under more than one module, so an event type alone does not identify the
        // module that raised it.
        return analyticsModule switch
        {
            ObjectLeftDetectorModule => new[]
            {
                typeof(ObjectLeftEvent), typeof(ObjectRemovedEvent)
            },
            ObjectRemovedDetectorModule => new[]
            {
                typeof(ObjectLeftEvent), typeof(ObjectRemovedEvent)
            },
            CrossLineDetectorModule or RcCrossLineDetectorModule=> new[]
            {
                typeof(LineCrossedInEvent), typeof(LineCrossedOutEvent)
            },
            IntrusionDetectorModule or RcIntrusionDetectorModule => new[]
            {
                typeof(IntrusionEnteredEvent), typeof(IntrusionExitedEvent)
            },
            ActivityDetectorModule => new[] { typeof(ActiveAreaEvent), typeof(InactiveAreaEvent) },
            FaceDetectorModule => new[] { typeof(FaceDetectedEvent) },
            FaceRecognitionModule => new[]
            {
                typeof(FaceIdentifiedEvent), typeof(FaceNotIdentifiedEvent), typeof(FakeFaceDetectedEvent)
            },
            HumanDetectorModule => new[] { typeof(HumanAppearedEvent) },
            PeopleCounterModule or RcPeopleCounterModule => new[] { typeof(CounterInEvent), typeof(CounterOutEvent) },
            FireDetectorModule or RcFireDetectorModule => new[] { typeof(FireDetectedEvent) },
            SmokeDetectorModule or RcSmokeDetectorModule => new[] { typeof(SmokeDetectedEvent) },
            SpeedDirectionModule => new[]
            {
                typeof(LowSpeedDetectedEvent), typeof(HighSpeedDetectedEvent), typeof(WrongDirectionDetectedEvent)
            },
            FaceHidingDetectorModule => new[] { typeof(FaceHiddenDetectedEvent) },
            LoudSoundDetectorModule => new[] { typeof(LoudSoundEvent) },
            WagonRecognitionModule => new[]
            {
                typeof(WagonNumberUnrecognizedEvent), typeof(WagonNumberRecognizedEvent)
            },
            LicensePlateRecognitionModule => new[]
            {
                typeof(CarNumberRecognizedEvent), typeof(CarNumberUnrecognizedEvent), typeof(CarDetectedEvent),
                typeof(PassageExceededEvent)
            },
            SabotageDetectorModule => new[]
            {
                typeof(DefocusedEvent),
                typeof(FlashedEvent),
                typeof(DarkenedEvent)
            },
            WeaponDetectorModule or RcWeaponDetectorModule => new[] { typeof(WeaponAppearedEvent)},
            PersonalControlDetectorModule => new[] { typeof( NoFaceMaskEvent)},
            ZoneControlDetectorModule => new[] { typeof( HumanInDangerEvent)},
            RoomControlDetectorModule => new[]
            {
                typeof(MaxObjectViolatedEvent),
                typeof(ObstacleAppearedEvent),
                typeof(ObstacleDisappearedEvent)
            },
            RoomControl3DDetectorModule => new[]
            {
                typeof(MaxObjectViolatedEvent),
                typeof(ObstacleAppearedEvent),
                typeof(ObstacleDisappearedEvent)
            },
            DeviceControlDetectorModule => new[]
            {
                typeof(DeviceActivatedEvent),
                typeof(DeviceInactivatedEvent)
            },
            SmokingControlModule => new[] { typeof(SmokingDetectedEvent) },
            ObjectClassDetectorModule => new[]
            {
                typeof(HumanAppearedEvent),
                typeof(VehicleAppearedEvent),
                typeof(MotobikeAppearedEvent),
                typeof(BicycleAppearedEvent),
                typeof(BusAppearedEvent),
                typeof(TrainAppearedEvent),
                typeof(PetAppearedEvent),
                typeof(BirdAppearedEvent),
                typeof(StockAppearedEvent),
                typeof(AirplaneAppearedEvent)
            },
            HardhatControlDetectorModule => new[] { typeof( NoHardhatEvent)},
            CoverallsControlDetectorModule => new[]
            {
                typeof(NoTopCoverallsEvent),
                typeof(NoBottomCoverallsEvent)
            },
            CodeDetectorModule => new[]
            {
                typeof(CodeRecognizedEvent),
                typeof(CodeUnrecognizedEvent),
                typeof(CodeNotFoundEvent)
            },
            Volume3DModule => new[]
            {
                typeof(MaxVolumeViolatedEvent),
                typeof(MinVolumeViolatedEvent),
                typeof(MaxAreaViolatedEvent),
                typeof(MinAreaViolatedEvent),
                typeof(MaxHeightViolatedEvent),
                typeof(MinHeightViolatedEvent)
            },
            GestureReactionModule => new[] {typeof(GestureReactionEvent)},
            MultiObjectCounterModule => new[]
            {
                typeof(MinClassViolatedEvent),
                typeof(MaxClassViolatedEvent)
            },
            PoseDetectorModule => new[] {typeof(PoseDetectedEvent)}, 
            LoiteringDetectorModule => new[] {typeof(LoiteringEvent)}, 
            EquipmentDetectorModule => new[] {typeof(NoGlassesDetectedEvent),
                typeof(NoRespiratorDetectedEvent),
                typeof(NoGlovesDetectedEvent),
                typeof(NoBootsDetectedEvent),
                typeof(NoGasMaskDetectedEvent),
                typeof(NoBabushkaDetectedEvent),
                typeof(NoHeadphonesDetectedEvent),
                typeof(NoHelmetDetectedEvent),
                typeof(NoSafetyRopeDetectedEvent)}, 
            ItemsDetectorModule => new[] {typeof(PhoneFoundEvent),
                typeof(KnifeFoundEvent),
                typeof(GunFoundEvent),
                typeof(StickFoundEvent),
                typeof(ShockerFoundEvent),
                typeof(SprayFoundEvent),
                typeof(BackpackFoundEvent)}, 
            SafetyDetectorModule => new[] {typeof(ArmUnsafeEvent),
                typeof(LegUnsafeEvent),
                typeof(HeadUnsafeEvent),
                typeof(BodyUnsafeEvent)}, 
            _ => Array.Empty<Type>()
        };
    }
}
