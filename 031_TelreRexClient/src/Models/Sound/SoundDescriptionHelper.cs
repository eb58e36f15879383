/*
 * Maps each SDK event type to a Russian display name and offers lookups over that table in both
 * directions. GetEventTypes goes from a name, compared as a file name, back to every event type
 * that shares it. GetNames lists the distinct names, and NotSelectedSoundDescription supplies one
 * shared value for "no sound chosen". All members are static and the table is built once, when the
 * type is first used, so every caller sees the same data.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Sound;

public static class SoundDescriptionHelper
{
    /// <summary>
    /// Returns the same literal on every read; nothing else in this class depends on it.
    /// </summary>
    public static string Format => "mp3";

    /// <summary>
    /// Keys must be unique: the initializer uses the indexer, so a repeated type would overwrite
    /// the earlier entry without throwing. Values need not be unique. NoTopCoverallsEvent and
    /// NoBottomCoverallsEvent share one name, as do LineCrossedInEvent and LineCrossedOutEvent, so
    /// one name can stand for several event types. Names that differ only slightly, such as
    /// "Обнаружен человек без каски" and "Человек без каски", are distinct values and are matched
    /// separately.
    /// </summary>
    private static readonly Dictionary<Type, string> Mapping = new Dictionary<Type, string>
    {
        [typeof(IntrusionEnteredEvent)] = "Вход в зону",
        [typeof(CounterInEvent)] = "Вход посетителя",
        [typeof(CodeAlarmEvent)] = "Выполнение правила Qr-кода",
        [typeof(IntrusionExitedEvent)] = "Выход из зоны",
        [typeof(CounterOutEvent)] = "Выход посетителя",
        [typeof(ObjectRemovedEvent)] = "Забран предмет",
        [typeof(ShowCameraOrionEvent)] = "Событие интеграции Орион",
        [typeof(DeviceActivatedEvent)] = "Запуск оборудования",
        [typeof(FlashedEvent)] = "Засветка объектива камеры",
        [typeof(DarkenedEvent)] = "Затемнение объектива камеры",
        [typeof(SceneChangedEvent)] = "Изменена сцена на камере",
        [typeof(WrongDirectionDetectedEvent)] = "Неверное направление",
        [typeof(CarDetectedEvent)] = "Номер автомобиля не обнаружен",
        [typeof(WagonNumberUnrecognizedEvent)] = "Номер вагона не распознан",
        [typeof(BusAppearedEvent)] = "Обнаружен автобус",
        [typeof(VehicleAppearedEvent)] = "Обнаружен автомобиль",
        [typeof(BicycleAppearedEvent)] = "Обнаружен велосипед",
        [typeof(MotobikeAppearedEvent)] = "Обнаружен мотоцикл",
        [typeof(TrainAppearedEvent)] = "Обнаружен поезд",
        [typeof(AirplaneAppearedEvent)] = "Обнаружен самолет",
        [typeof(StockAppearedEvent)] = "Обнаружен скот",
        [typeof(NoHardhatEvent)] = "Обнаружен человек без каски",
        [typeof(NoTopCoverallsEvent)] = "Обнаружен человек без спецодежды",
        [typeof(NoBottomCoverallsEvent)] = "Обнаружен человек без спецодежды",
        [typeof(NoFaceMaskEvent)] = "Обнаружен человек без маски",
        [typeof(HumanAppearedEvent)] = "Обнаружен человек",
        [typeof(HighSpeedDetectedEvent)] = "Обнаружена высокая скорость",
        [typeof(FeverDetectedEvent)] = "Обнаружена высокая температура",
        [typeof(LowSpeedDetectedEvent)] = "Обнаружена низкая скорость",
        [typeof(FireDetectedEvent)] = "Обнаружено возгорание",
        [typeof(ChannelAlarm)] = "Обнаружено движение",
        [typeof(PetAppearedEvent)] = "Обнаружено животное",
        [typeof(SmokeDetectedEvent)] = "Обнаружено задымление",
        [typeof(SmokingDetectedEvent)] = "Обнаружено курение",
        [typeof(FaceDetectedEvent)] = "Обнаружено лицо",
        [typeof(MaxObjectViolatedEvent)] = "Обнаружено максимальное количество объектов",
        [typeof(WeaponAppearedEvent)] = "Обнаружено оружие",
        [typeof(LoiteringEvent)] = "Обнаружено праздношатание",
        [typeof(ObstacleAppearedEvent)] = "Обнаружено препятствие",
        [typeof(FaceHiddenDetectedEvent)] = "Обнаружено скрытие лица",
        [typeof(FakeFaceDetectedEvent)] = "Обнаружено фальшивое лицо",
        [typeof(ObjectLeftEvent)] = "Оставлен предмет",
        [typeof(DeviceInactivatedEvent)] = "Остановка оборудования",
        [typeof(LineCrossedInEvent)] = "Пересечение линии",
        [typeof(LineCrossedOutEvent)] = "Пересечение линии",
        [typeof(FaceNotIdentifiedEvent)] = "Персона не распознана",
        [typeof(LossOfVideoEvent)] = "Потеря видеосигнала",
        [typeof(ChannelLostSignal)] = "Потеря соединения с камерой",
        [typeof(LoudSoundEvent)] = "Превышение громкости звука",
        [typeof(ObstacleDisappearedEvent)] = "Препятствие исчезло",
        [typeof(CarNumberRecognizedEvent)] = "Распознан номер автомобиля",
        [typeof(WagonNumberRecognizedEvent)] = "Распознан номер вагона",
        [typeof(DefocusedEvent)] = "Расфокусировка на камере",
        [typeof(LightsOnEvent)] = "Свет включен",
        [typeof(LightsOffEvent)] = "Свет выключен",
        [typeof(TextIntegrationEvent)] = "Событие интеграции",
        [typeof(CodeNotFoundEvent)] = "Текстовый код не обнаружен",
        [typeof(CodeUnrecognizedEvent)] = "Текстовый код не распознан",
        [typeof(TemperatureDetectedEvent)] = "Температура определена",
        [typeof(ChannelRestoreSignal)] = "Установка соединения с камерой",
        [typeof(HumanInDangerEvent)] = "Человек в опасной зоне",
        [typeof(FaceIdentifiedEvent)] = "Персона распознана",
        [typeof(CarNumberUnrecognizedEvent)] = "Номер автомобиля не распознан",
        [typeof(BirdAppearedEvent)] = "Обнаружена птица",
        [typeof(CodeRecognizedEvent)] = "Текстовый код распознан",
        [typeof(MaxVolumeViolatedEvent)] = "Превышение объема объекта",
        [typeof(MinVolumeViolatedEvent)] = "Недостаточный объем объекта",
        [typeof(MaxAreaViolatedEvent)] = "Превышение площади объекта",
        [typeof(MinAreaViolatedEvent)] = "Недостаточная площадь объекта",
        [typeof(MaxHeightViolatedEvent)] = "Превышение высоты объекта",
        [typeof(MinHeightViolatedEvent)] = "Недостаточная высота объекта",
        [typeof(CarAlarmEvent)] = "Выполнение правила автономеров",
        [typeof(GestureReactionEvent)] = "Жест распознан",
        [typeof(PassageExceededEvent)] = "Превышение количества проездов автомобиля",
        [typeof(MinClassViolatedEvent)] = "Недостаточное количество объектов",
        [typeof(MaxClassViolatedEvent)] = "Превышение количества объектов",
        [typeof(ActiveAreaEvent)] = "Движение в зоне",
        [typeof(InactiveAreaEvent)] = "Отсутствие движения в зоне",
        [typeof(PoseDetectedEvent)] = "Поза распознана",
        [typeof(NoGlassesDetectedEvent)] = "Человек без очков",
        [typeof(NoGlovesDetectedEvent)] = "Человек без перчаток",
        [typeof(NoRespiratorDetectedEvent)] = "Человек без респиратора",
        [typeof(NoBootsDetectedEvent)] = "Человек без сапог",
        [typeof(NoGasMaskDetectedEvent)] = "Человек без противогаза",
        [typeof(NoHelmetDetectedEvent)] = "Человек без каски",
        [typeof(NoBabushkaDetectedEvent)] = "Человек без косынки",
        [typeof(NoSafetyRopeDetectedEvent)] = "Человек без страховочной привязи",
        [typeof(NoHeadphonesDetectedEvent)] = "Человек без наушников",
        [typeof(KnifeFoundEvent)] = "Обнаружен нож",
        [typeof(GunFoundEvent)] = "Обнаружен пистолет",
        [typeof(BackpackFoundEvent)] = "Обнаружен рюкзак",
        [typeof(SprayFoundEvent)] = "Обнаружен спрей",
        [typeof(PhoneFoundEvent)] = "Обнаружен телефон",
        [typeof(ShockerFoundEvent)] = "Обнаружен шокер",
        [typeof(StickFoundEvent)] = "Обнаружена дубинка",
        [typeof(HeadUnsafeEvent)] = "Обнаружен человек без защиты головы",
        [typeof(LegUnsafeEvent)] = "Обнаружен человек без защиты ног",
        [typeof(ArmUnsafeEvent)] = "Обнаружен человек без защиты рук",
        [typeof(BodyUnsafeEvent)] = "Обнаружен человек без защиты тела",
    };

    /// <summary>
    /// Scans the whole table and compares each name with fileName by ordinal, case-sensitive
    /// equality, building a new list on each call. Example: "Пересечение линии" yields
    /// LineCrossedInEvent and LineCrossedOutEvent. A name that is not in the table, or null, yields
    /// an empty list.
    /// </summary>
    public static IReadOnlyList<Type> GetEventTypes(string fileName) => Mapping.Where(eventSound => eventSound.Value == fileName).Select(x => x.Key).ToList();
    /// <summary>
    /// Distinct collapses shared names, so the result is shorter than the table: each of the two
    /// shared names above appears once. The first ToList only materialises the projection before
    /// deduplication.
    /// </summary>
    public static IReadOnlyList<string> GetNames() => Mapping.Select(x => x.Value).ToList().Distinct().ToList();
    /// <summary>
    /// Created once by the static initializer. SoundsComboBoxViewModel assigns this instance and
    /// later recognises it by its type.
    /// </summary>
    public static ISoundDescription NotSelectedSoundDescription { get; } = new NotSelectedSoundDescription();
}
