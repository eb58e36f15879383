/*
 * Translates between the analytics server's SDK types and the client SDK types: events, alarm and
 * compound events, event and object stream filters, detector modules and their geometry settings.
 * At type initialization it scans the executing assembly by reflection for concrete event and
 * object converters and keys each one by the first generic argument of its base type. From those
 * converters it precomputes filter settings per client event type, and extends every entry to each
 * exported client event type derived from it. The CreateEvent overloads look up converters by
 * exact runtime type or build alarm and compound events by hand, falling back to
 * UnknownAnalyticsEvent. ToFilter and the filter and detector lookups only read these static
 * tables, which are not changed after the static constructor finishes.
 */
using System.Reflection;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.AnalyticsServer.Reports;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;
using CodeAlarmEvent = TelreRex.Client.SDK.CodeAlarmEvent;
using QrVerificationAlarmEvent = TelreRex.Client.SDK.QrVerificationAlarmEvent;
using GestureConditionEvent = TelreRex.Client.SDK.GestureConditionEvent;
using ServiceEventsFilter = TelreRex.Client.SDK.ServiceEventsFilter;
using EventPropertiesFilter = TelreRex.Client.SDK.EventPropertiesFilter;
using CompoundEventsFilter = TelreRex.Client.SDK.CompoundEventsFilter;
using Polyline = TelreRex.Client.SDK.Polyline;
using Polygon = TelreRex.Client.SDK.Polygon;
using ObjectClassType = TelreRex.Analytics.SDK.ObjectClassType;
using AlarmConditionDescription = TelreRex.Client.SDK.AlarmConditionDescription;
using CrossLineDetectorSettings = TelreRex.Client.SDK.CrossLineDetectorSettings;
using RcCrossLineDetectorSettings = TelreRex.Client.SDK.RcCrossLineDetectorSettings;
using IntrusionDetectorSettings = TelreRex.Client.SDK.IntrusionDetectorSettings;
using RcIntrusionDetectorSettings = TelreRex.Client.SDK.RcIntrusionDetectorSettings;
using RoomControlDetectorSettings = TelreRex.Client.SDK.RoomControlDetectorSettings;
using RoomControl3DDetectorSettings = TelreRex.Client.SDK.RoomControl3DDetectorSettings;
using DeviceControlDetectorSettings = TelreRex.Client.SDK.DeviceControlDetectorSettings;
using ZoneControlDetectorSettings = TelreRex.Client.SDK.ZoneControlDetectorSettings;
using ActivityDetectorSettings = TelreRex.Client.SDK.ActivityDetectorSettings;
using LoiteringDetectorSettings = TelreRex.Client.SDK.LoiteringDetectorSettings;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Содержит утилиты для создания типов сервиса аналитики на основе типов сервера.
/// </summary>
public static class AnalyticsTypesBuilder
{

    /// <summary>
    /// Конвертеры событий.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, IEventConverter> EventConverters;

    /// <summary>
    /// Конвертеры объектов.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, IObjectConverter> ObjectConverters;

    /// <summary>
    /// Создает события сервиса анлитики, исходя из настроек компонента, формируемого сервером.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, FilterEventSettings> AnalyticsEventsConverters;

    /// <summary>
    /// Создает фильтры объектов, исходя из настроек компонента, формируемого сервером.
    /// </summary>
    static readonly IReadOnlyDictionary<Type, FilterObjectSettings> AnalyticsObjectsConverters;

    /// <summary>
    /// Выявление известных модулей детектора на уровне сервера аналитики.
    /// </summary>
    static readonly IReadOnlyDictionary<AnalyticsDetectorType, AnalyticsModule> KnownDetectors =
        new Dictionary<AnalyticsDetectorType, AnalyticsModule>
        {
            { AnalyticsDetectorType.Motion, AnalyticsModules.MotionDetector},
            {AnalyticsDetectorType.ObjectLeft, AnalyticsModules.ObjectLeftDetector},
            { AnalyticsDetectorType.ObjectRemoved, AnalyticsModules.ObjectRemovedDetector },
            {AnalyticsDetectorType.CrossLine, AnalyticsModules.CrossLineDetector},
            { AnalyticsDetectorType.RcCrossLine, AnalyticsModules.RcCrossLineDetector},
            {AnalyticsDetectorType.Intrusion, AnalyticsModules.IntrusionDetector},
            { AnalyticsDetectorType.RcIntrusion, AnalyticsModules.RcIntrusionDetector},
            {AnalyticsDetectorType.Face, AnalyticsModules.FaceDetector},
            {AnalyticsDetectorType.Heatmap, AnalyticsModules.Heatmap},
            {AnalyticsDetectorType.Sabotage, AnalyticsModules.SabotageDetector},
            {AnalyticsDetectorType.Counter, AnalyticsModules.PeopleCounter},
            { AnalyticsDetectorType.RcCounter, AnalyticsModules.RcPeopleCounter},
            {AnalyticsDetectorType.Fire, AnalyticsModules.FireDetector},
            { AnalyticsDetectorType.RcFire, AnalyticsModules.RcFireDetector},
            {AnalyticsDetectorType.Smoke, AnalyticsModules.SmokeDetector},
            { AnalyticsDetectorType.RcSmoke, AnalyticsModules.RcSmokeDetector},
            {AnalyticsDetectorType.Speed, AnalyticsModules.SpeedDirection},
            {AnalyticsDetectorType.LoudSound, AnalyticsModules.LoudSoundDetector},
            {AnalyticsDetectorType.HiddenFace, AnalyticsModules.FaceHidingDetector},
            {AnalyticsDetectorType.Human, AnalyticsModules.HumanDetector},
            {AnalyticsDetectorType.Object, AnalyticsModules.ObjectDetector},
            {AnalyticsDetectorType.Activity, AnalyticsModules.ActivityDetector},
            {AnalyticsDetectorType.FaceRecognition, AnalyticsModules.FaceRecognition},
            {AnalyticsDetectorType.WagonRecognition, AnalyticsModules.WagonRecognition},
            {AnalyticsDetectorType.LicensePlateRecognition, AnalyticsModules.LicensePlateRecognition},
            {AnalyticsDetectorType.PersonalControl, AnalyticsModules.PersonalControlDetector},
            {AnalyticsDetectorType.HardhatControl, AnalyticsModules.HardhatControlDetector},
            {AnalyticsDetectorType.CoverallsControl, AnalyticsModules.CoverallsControlDetector},
            {AnalyticsDetectorType.DeviceControl, AnalyticsModules.DeviceControlDetector},
            {AnalyticsDetectorType.ZoneControl, AnalyticsModules.ZoneControlDetector},
            {AnalyticsDetectorType.RoomControl, AnalyticsModules.RoomControlDetector},
            {AnalyticsDetectorType.RoomControl3D, AnalyticsModules.RoomControl3DDetector},
            {AnalyticsDetectorType.QRCodes, AnalyticsModules.CodeDetector},
            {AnalyticsDetectorType.QRVerification, AnalyticsModules.QRVerificationDetector},
            {AnalyticsDetectorType.Plate, AnalyticsModules.NeuroLicensePlateRecognition},
            {AnalyticsDetectorType.SmokingControl, AnalyticsModules.SmokingControl},
            {AnalyticsDetectorType.ObjectClassDetector, AnalyticsModules.ObjectClassDetector},
            {AnalyticsDetectorType.Weapon, AnalyticsModules.WeaponDetector},
            {AnalyticsDetectorType.RcWeapon, AnalyticsModules.RcWeaponDetector},
            {AnalyticsDetectorType.Volume3d, AnalyticsModules.Volume3DDetector},
            {AnalyticsDetectorType.GestureDetector, AnalyticsModules.GestureDetector},
            {AnalyticsDetectorType.ObjectCounterDetector, AnalyticsModules.MultiObjectCounterDetector},
            {AnalyticsDetectorType.PoseDetector, AnalyticsModules.PoseDetector},
            {AnalyticsDetectorType.ProtectiveEquipmentDetector, AnalyticsModules.EquipmentDetector},
            {AnalyticsDetectorType.LoiteringDetector, AnalyticsModules.LoiteringDetectorModule},
            {AnalyticsDetectorType.ItemsDetector, AnalyticsModules.ItemsDetector},
            {AnalyticsDetectorType.SafetyControl, AnalyticsModules.SafetyControl}
        };

    /// <summary>
    /// Фильтр сравнения настроек событий.
    /// </summary>
    static readonly FilterEventSettingsComparer FiltersComparer = new FilterEventSettingsComparer();

    /// <summary>
    /// Конструктор класса.
    /// </summary>
    static AnalyticsTypesBuilder()
    {
        
        // Scans only the executing assembly, so a converter defined in another assembly is never
        // registered. Abstract bases are excluded so that Activator.CreateInstance below receives
        // only concrete types, and each of them needs a public parameterless constructor for that
        // call to succeed.
        var eventConvertersTypes = Assembly.GetExecutingAssembly()
            .DefinedTypes.Where(x => !x.IsAbstract)
            .Where(x => typeof(IEventConverter).IsAssignableFrom(x))
            .ToList();

        // Same scan for object converters. A type implementing both interfaces would appear in
        // both lists and be instantiated twice.
        var objectConvertersTypes = Assembly.GetExecutingAssembly()
            .DefinedTypes.Where(x => !x.IsAbstract)
            .Where(x => typeof(IObjectConverter).IsAssignableFrom(x))
            .ToList();

        // Keys each converter by the first generic argument of its direct base type, which is the
        // server-side event type it accepts, so converters must derive directly from a generic
        // base. Two converters for the same server type make ToDictionary throw, and that
        // exception surfaces as a TypeInitializationException on first use of this class.
        EventConverters = eventConvertersTypes.ToDictionary(x => x.BaseType!.GenericTypeArguments[0],
            x => (IEventConverter)Activator.CreateInstance(x.AsType())!);

        // Same keying for object converters: the first generic argument of the base type is the
        // server object type, and a duplicate key throws here as well.
        ObjectConverters = objectConvertersTypes.ToDictionary(x => x.BaseType!.GenericTypeArguments[0],
            x => (IObjectConverter)Activator.CreateInstance(x.AsType())!);

        // These two calls must come after the assignments above because they read EventConverters
        // and ObjectConverters. KnownDetectors and FiltersComparer are field initializers, which
        // C# runs before this constructor body, so they are already set.
        AnalyticsEventsConverters = BuildFilterEventSettings();
        AnalyticsObjectsConverters = BuildFilterObjectSettings();
    }

    /// <summary>
    /// Создает дает настроек фильтра событий.
    /// </summary>
    /// <returns></returns>
    static Dictionary<Type, FilterEventSettings> BuildFilterEventSettings()
    {
        // Builds one filter per converter from its EventType and FilterType, drops converters
        // whose FilterType matches no switch arm (null filter), and keys the result by the second
        // generic argument of the converter's base type, the client event type it produces. Two
        // converters producing the same client type make ToDictionary throw.
        var settings = EventConverters.Values.Select(x => (Converter: x, Filter: GetFilterEventSettings(x.EventType, x.FilterType)))
            .Where(x => x.Filter != null)
            .ToDictionary(x => x.Converter!.GetType()!.BaseType!.GenericTypeArguments[1], x => x.Filter!);

        // Collects every concrete public AnalyticsEvent subclass from the client SDK assembly, so
        // that derived client event types can inherit a keyed base type's filter.
        var allKnownEvents = typeof(AnalyticsEvent).Assembly.ExportedTypes
            .Where(x => !x.IsAbstract)
            .Where(x => typeof(AnalyticsEvent).IsAssignableFrom(x))
            .ToArray();
        
        // Pairs each keyed client type with every concrete subtype other than itself. The pairs
        // are materialized with ToArray before the loop because adding to settings while the query
        // still enumerates it would throw. Example: if only A is keyed and B derives from A, the
        // pair (B, filter of A) is produced.
        foreach (var (derivedType, value) in settings
            .SelectMany(kvp => allKnownEvents.Where(x => x != kvp.Key).Where(x => kvp.Key.IsAssignableFrom(x)).Select(x => (x,kvp.Value)))
            .ToArray())
        {
            // Add throws if the subtype is already a key or descends from two keyed types, so such
            // a hierarchy makes type initialization fail.
            settings.Add(derivedType, value);
        }

        // With the subtype entries, a client can request a derived event type and still resolve
        // the filter of the converted base type.
        return settings;
    }
    
    
    /// <summary>
    /// Создает дает настроек фильтра объектов.
    /// </summary>
    /// <returns></returns>
    static Dictionary<Type, FilterObjectSettings> BuildFilterObjectSettings()
    {
        // Object filters record only the converter's ObjectType, keyed by the server object type
        // from the base type's first generic argument; duplicate keys throw.
        // GetFilterObjectSettings always returns a new object, so the null check keeps every
        // converter.
        return ObjectConverters.Values
            .Select(x => (Converter: x, Filter: GetFilterObjectSettings(x.ObjectType)))
            .Where(x => x.Filter != null)
            .ToDictionary(x => x.Converter.GetType().BaseType!.GenericTypeArguments.First(), x => x.Filter);
    }

    /// <summary>
    /// Создает фильтр объектов настроек события.
    /// </summary>
    /// <param name="objectType">Тип объекта.</param>
    /// <returns>Настройки фильтра объекта.</returns>
    static FilterObjectSettings GetFilterObjectSettings(ObjectClassType objectType)
    {
        return new FilterObjectSettings
        {
            ObjectType = objectType
        };
    }


    /// <summary>
    /// Создает фильтр события.
    /// </summary>
    /// <param name="eventType">Тип события.</param>
    /// <param name="filterType">Тип фильтра.</param>
    /// <returns>Настройка фильтра события.</returns>
    static FilterEventSettings? GetFilterEventSettings(EventType eventType, EventFilterType filterType)
    {
        // Maps the converter's declared filter mode to an EventStreamHelper factory. Any other
        // enum value yields null, which BuildFilterEventSettings treats as no filter and leaves
        // out of the table.
        return filterType switch
        {
            EventFilterType.Object => CreateObjectEventSettings(eventType),
            EventFilterType.Scene => CreateSceneEventSettings(eventType),
            EventFilterType.Both => CreateBothEventsSettings(eventType),
            EventFilterType.None => CreateEmptyEventSettings(eventType),
            _ => null
        };
    }

    /// <summary>
    /// Преобразует типы событий на уровне сервера аналитики в типы событий в объектах сервиса аналитики.
    /// </summary>
    /// <param name="ev">Исходное событие.</param>
    /// <param name="channelSource">Ссылка на канал, к которому относится событие.</param>
    /// <param name="serverMarker">Маркер сервера, передаваемый клиентам.</param>
    /// <returns>Преобразованное событие, если ему соответствует подкласс события на клиенте,
    /// в ином случае <see cref="UnknownAnalyticsEvent"/>.</returns>
    public static AnalyticsEvent CreateEvent(this global::TelreRex.Analytics.SDK.AnalyticsEvent ev, Marker channelSource, Marker serverMarker)
    {
        // Uses the exact runtime type, so a subclass of a converted server event that has no
        // converter of its own is not matched and falls back to the unknown event.
        var type = ev.GetType();
        AnalyticsEvent result;

        // A missing converter and a null value stored for the type both lead to an unknown event
        // carrying the given channel and server markers.
        if (!EventConverters.TryGetValue(type, out var converter) || converter == null)
        {
            result = new UnknownAnalyticsEvent(channelSource, serverMarker);
        }
        else
        {
            // A converter may decline an event by returning null; the caller still receives a
            // non-null UnknownAnalyticsEvent in that case.
            result = converter.Convert(channelSource, serverMarker, ev) ?? new UnknownAnalyticsEvent(channelSource, serverMarker);
        }
        
        return result;
    }


    /// <summary>
    /// Преобразует типы событий на уровне сервера аналитики в типы событий клиента.
    /// </summary>
    /// <param name="ev">Исходное событие.</param>
    /// <param name="channelSource">Ссылка на канал, к которому относится событие.</param>
    /// <param name="serverMarker">Маркер сервера, передаваемый клиентам.</param>
    /// <returns>Преобразованное событие, если ему соответствует подкласс события на клиенте,
    /// в ином случае <see cref="UnknownAnalyticsEvent"/>.</returns>
    public static AnalyticsEvent CreateEvent(this global::TelreRex.Analytics.SDK.AlarmEvent ev, Marker channelSource, Marker serverMarker)
    {
        
        // Alarm kinds are tested in the order code alarm, QR verification, car alarm. Each branch
        // copies its fields by hand instead of going through EventConverters, and each reads
        // CauseEvent, which must be present.
        if (ev is global::TelreRex.Analytics.SDK.CodeAlarmEvent codeAlarmEvent)
        {
            // The alarm condition is always copied into a new description, while AlarmCode is
            // optional and stays null when the server event carries none.
            return new CodeAlarmEvent(channelSource, serverMarker)
            {
                ID = codeAlarmEvent.ID,
                CauseEventID = codeAlarmEvent.CauseEvent.ID,
                Timestamp = codeAlarmEvent.Timestamp,
                TriggeredCodesGroups = codeAlarmEvent.TriggeredCodesGroups,
                TriggeredChannelsGroups = codeAlarmEvent.TriggeredChannelsGroups,
                CodeAlarmCondition = new AlarmConditionDescription(codeAlarmEvent.CodeAlarmCondition.Id, codeAlarmEvent.CodeAlarmCondition.Name, codeAlarmEvent.CodeAlarmCondition.Description),
                AlarmCode = codeAlarmEvent.AlarmCode != null ? new AlarmCodeDescription(codeAlarmEvent.AlarmCode.Id, codeAlarmEvent.AlarmCode.Name, codeAlarmEvent.AlarmCode.Description, codeAlarmEvent.AlarmCode.CodeValue) : null
            };
        }

        if (ev is global::TelreRex.Analytics.SDK.QrVerificationAlarmEvent qrVerification)
        {
            // Verification data and status are translated through QrVerificationConverters; id,
            // cause id and timestamp are copied as they are.
            return new QrVerificationAlarmEvent(channelSource, serverMarker)
            {
                ID = qrVerification.ID,
                CauseEventID = qrVerification.CauseEvent.ID,
                Timestamp = qrVerification.Timestamp,
                VerificationData = QrVerificationConverters.Convert(qrVerification.QrVerificationData),
                Status = QrVerificationConverters.Convert(qrVerification.QrVerificationStatus),
            };
        }

        if (ev is AutoAlarmEvent carEvent)
        {
            // CauseEventID takes NumberID when the cause is a NumberEvent with a non-null
            // NumberID; otherwise the cause's own ID is used. AlarmAuto is optional and is
            // converted by RecognitionCarBuilder only when present.
            return new CarAlarmEvent(channelSource, serverMarker)
            {
                ID = carEvent.ID,
                CauseEventID = (carEvent.CauseEvent as NumberEvent)?.NumberID ?? carEvent.CauseEvent.ID,
                Timestamp = carEvent.Timestamp,
                TriggeredCarGroups = carEvent.TriggeredAutoGroups,
                TriggeredChannelsGroups = carEvent.TriggeredChannelsGroups,
                CarAlarmCondition = new AlarmConditionDescription(carEvent.AutoAlarmCondition.Id, carEvent.AutoAlarmCondition.Name, carEvent.AutoAlarmCondition.Description),
                AlarmCar = carEvent.AlarmAuto != null ? RecognitionCarBuilder.Convert(carEvent.AlarmAuto) : null
            };
        }

        // Any other alarm kind becomes an unknown event with an empty channel marker and the given
        // server marker.
        return new UnknownAnalyticsEvent(Marker.Empty, serverMarker);
    }

    /// <summary>
    /// Создает событие клиента на основе событий условия,  используется для событий типа "Жест".
    /// </summary>
    /// <param name="ev">Исходное событие.</param>
    /// <param name="channelSource">Маркер канала.</param>
    /// <param name="serverMarker">Маркер сервера.</param>
    /// <returns>Событие, если оно определено, иначе <see cref="UnknownAnalyticsEvent"/></returns>
    public static AnalyticsEvent CreateEvent(this global::TelreRex.Analytics.SDK.CompoundEvent ev, Marker channelSource, Marker serverMarker)
    {
        // Gesture condition events are the only compound kind translated here; every other
        // compound event becomes an unknown event with an empty channel marker.
        if (ev is global::TelreRex.Analytics.SDK.GestureConditionEvent gesture)
        {
            // The client timestamp is the later of the face and gesture timestamps: a face event
            // at 12.5 s and a gesture event at 12.3 s give 12.5 s. Condition and gesture are
            // converted into client types, while the triggered channel groups are copied over.
            return new GestureConditionEvent(channelSource, serverMarker)
            {
                ID = ev.ID,
                Timestamp = gesture.FaceEvent.Timestamp > gesture.GestureEvent.Timestamp ? gesture.FaceEvent.Timestamp : gesture.GestureEvent.Timestamp,
                Condition = new AlarmConditionDescription(ev.Condition.Id, ev.Condition.Name, ev.Condition.Description),
                Gesture = PersonGestureTypesConverter.Convert(gesture.Gesture),
                TriggeredChannelsGroups = ev.TriggeredChannelsGroups
            };
        }

        return new UnknownAnalyticsEvent(Marker.Empty, serverMarker);
    }


    /// <summary>
    /// Преобразует типы событий на уровне сервера аналитики в типы событий клиента для сервисных событий.
    /// </summary>
    /// <param name="ev">Приходящее событие. <see cref="ServiceEvent"/>.</param>
    /// <param name="channelMarker">Маркер канала.</param>
    /// <param name="serverMarker">Маркер сервера, передаваемый клиентам.</param>
    /// <returns>Преобразованное событие, если ему соответствует подкласс события на клиенте,
    /// в ином случае <see cref="UnknownAnalyticsEvent"/>.</returns>
    public static AnalyticsEvent CreateEvent(this ServiceEvent ev, Marker? channelMarker, Marker? serverMarker)
    {
        // A null channel marker is replaced by Marker.Empty so converters always receive a
        // channel, while the server marker is passed on unchanged and may be null.
        var channel = channelMarker ?? Marker.Empty;
        // Exact runtime type lookup, as in the AnalyticsEvent overload: subclasses without their
        // own converter are not matched.
        var type = ev.GetType();

        if (!EventConverters.TryGetValue(type, out var converter) || converter == null)
        {
            return new UnknownAnalyticsEvent(channel, serverMarker);
        }

        // A null result from the converter is turned into an unknown event, so this overload never
        // returns null.
        var result = converter.Convert(channel, serverMarker, ev);
        return result ?? new UnknownAnalyticsEvent(channel, serverMarker);
    }



    /// <summary>
    /// Создает фильтр типов сцен, параметров события.
    /// </summary>
    /// <param name="eventType">Тип события.</param>
    /// <returns></returns>
    static FilterEventSettings CreateSceneEventSettings(EventType eventType)
    {
        // Thin delegation: the content of the scene filter is decided entirely by
        // EventStreamHelper; the other three factories below follow the same pattern.
        return EventStreamHelper.CreateSceneFilter(eventType);
    }

    /// <summary>
    /// Создает фильтр типов объектов, параметров события.
    /// </summary>
    /// <param name="eventType">Тип события.</param>
    /// <returns></returns>
    static FilterEventSettings CreateObjectEventSettings(EventType eventType)
    {
        return EventStreamHelper.CreateObjectFilter(eventType);
    }

    /// <summary>
    /// Создает фильтр типов событий и типов объектов, параметров события.
    /// </summary>
    /// <param name="eventType">Тип события.</param>
    /// <returns></returns>
    static FilterEventSettings CreateBothEventsSettings(EventType eventType)
    {
        return EventStreamHelper.CreateBothFilters(eventType);
    }

    /// <summary>
    /// Создает пустой фильтр параметров события.
    /// </summary>
    /// <param name="eventType">Тип события.</param>
    /// <returns></returns>
    static FilterEventSettings CreateEmptyEventSettings(EventType eventType)
    {
        return EventStreamHelper.CreateEmptyFilter(eventType);
    }

 
    

    /// <summary>
    /// Конвертирует настройки сервиса аналитики на уровне клиента из фильтра применения настроек на уровне сервера.
    /// </summary>
    /// <param name="channels">Настройки фильтров по каналам.</param>
    /// <param name="serviceEventsFilter">Фильтр сесрвисных событий.</param>
    /// <param name="propertiesFilter">Настройки свойств события.</param>
    /// <param name="alarmEventsPropertiesFilter">Настройки свойств тревожных событий.</param>
    /// <param name="conditionsEventsFilter">Настройки события условия.</param>
    /// <param name="compoundFilter">Настройки составного события.</param>
    /// <returns>Обработанные настройки фильтра для сервера аналтику.</returns>
    public static EventsStreamFilter ToFilter(IReadOnlyList<ServerChannelsFilter> channels, ServiceEventsFilter serviceEventsFilter, EventPropertiesFilter propertiesFilter,
        AlarmEventsPropertiesFilter alarmEventsPropertiesFilter, ConditionsEventsFilter conditionsEventsFilter, CompoundEventsFilter compoundFilter)
    {
        // Channel entries keep only event types that resolve to a known filter, and a channel
        // whose whole list resolves to nothing is dropped rather than sent with an empty list.
        // Object filters are left null on this path, so GetObjectFilterSettings plays no part in
        // the result.
        return new EventsStreamFilter
        {
            ChannelFilters = channels.Select(x => new ChannelFilter
            {
                ChannelID = x.ChannelID,
                Events = GetEventFilterSettings(x.Events),
                Objects = null
            }).Where(x => x.Events.Count > 0).ToList(),
            ConditionsFilter = new ConditionsFilter
            {
                ConditionsIds = conditionsEventsFilter.ConditionGuids
            },
            ServiceEventsFilter = new global::TelreRex.Analytics.SDK.ServiceEventsFilter
            {
                // The service event switches are copied one to one into the server-side filter.
                Parking = serviceEventsFilter.Parking,
                RepeatedPassage = serviceEventsFilter.RepeatedPassage,
                PersonCheckpoint = serviceEventsFilter.PersonCheckpoint
            },
            EventPropertiesFilter = new global::TelreRex.Analytics.SDK.EventPropertiesFilter()
            {
                // Only the IncludeTest flag is carried over from the client properties filter.
                IncludeTest = propertiesFilter.IncludeTest
            },
            AlarmEvents = new global::TelreRex.Analytics.SDK.AlarmEventsFilter()
            {
                // IncludeAlarmEvents controls code alarms and IncludeCarAlarmEvents controls auto
                // alarms, the same two kinds that the alarm CreateEvent overload turns into
                // CodeAlarmEvent and CarAlarmEvent.
                CodeAlarmEvents = alarmEventsPropertiesFilter.IncludeAlarmEvents,
                AutoAlarmEvents = alarmEventsPropertiesFilter.IncludeCarAlarmEvents
            },

            CompoundEventsFilter = new global::TelreRex.Analytics.SDK.CompoundEventsFilter()
            {
                // Compound events are filtered only by gesture condition ids, taken from the
                // client's ConditionGuids.
                GestureConditionsIds = compoundFilter.ConditionGuids
            },
        };
    }

    /// <summary>
    /// Создает настройки динамического фильтра событий.
    /// </summary>
    /// <param name="events">Настройки фильтрации.</param>
    /// <returns>Настройки динамического фильтра событий.</returns>
    public static List<FilterEventSettings> GetEventFilterSettings(IReadOnlyList<Type> events)
    {
        // Types without a table entry are skipped silently. A derived type shares its base type's
        // filter instance, and separate instances may hold equal values, so Distinct with
        // FiltersComparer collapses them: requesting A together with its subtype B yields a single
        // filter.
        return events.Where(AnalyticsEventsConverters.ContainsKey)
            .Select(x => AnalyticsEventsConverters[x])
            .Distinct(FiltersComparer)
            .ToList();
    }

    /// <summary>
    /// Создает настройки фильтра объектов.
    /// </summary>
    /// <param name="objects">Настройки фильтрации.</param>
    /// <returns>Настройки фильтра объектов.</returns>
    public static List<FilterObjectSettings> GetObjectFilterSettings(IReadOnlyList<Type> objects)
    {
        // Unlike the event variant there is no deduplication, so a type listed twice produces two
        // entries pointing to the same settings object.
        return objects.Where(AnalyticsObjectsConverters.ContainsKey)
            .Select(x => AnalyticsObjectsConverters[x])
            .ToList();
    }

    /// <summary>
    /// Определяет, известен ли детектор на уровне сервера аналитики.
    /// </summary>
    /// <param name="detector">Тип детектора на уровне сервера аналитики.</param>
    /// <returns>true, если детектор известен, в ином случае false.</returns>
    public static bool IsKnownDetectorType(AnalyticsDetectorType detector)
    {
        // Checks membership in the fixed detector map; detector types absent from it are dropped
        // by both GetDetectorTypes overloads.
        return KnownDetectors.ContainsKey(detector);
    }

    /// <summary>
    /// Осуществляет преобразование типа детектора на уровне сервера аналитики в тип детектора на уровне клиента.
    /// </summary>
    /// <param name="detector">Тип детектора на уровне сервера аналитики.</param>
    /// <returns>Тип детектора на уровне клиента.</returns>
    public static AnalyticsModule ToDetectorType(AnalyticsDetectorType detector)
    {
        // The indexer throws KeyNotFoundException for a detector missing from the map, so callers
        // check IsKnownDetectorType first, as the methods below do.
        return KnownDetectors[detector];
    }

    /// <summary>
    /// Осуществляет преобразование настроек детекторов канала.
    /// </summary>
    /// <param name="channelDetectors">настройки детекторов канала.</param>
    /// <returns></returns>
    public static IReadOnlyList<AnalyticsModule> GetDetectorTypes(IEnumerable<AnalyticsDetectorType> channelDetectors)
    {
        // Unmapped detectors are filtered out and duplicates are kept: an input of Motion, Motion
        // gives two MotionDetector entries.
        return channelDetectors.Where(IsKnownDetectorType).Select(ToDetectorType).ToList();
    }


    /// <summary>
    /// Осуществляет преобразование настроек детекторов канала.
    /// </summary>
    /// <param name="channelDetectors">настройки детекторов канала.</param>
    /// <returns></returns>
    public static IReadOnlyList<AnalyticsDetectorSettings> GetDetectorTypes(IEnumerable<AnalyticsDetectorsSettings> channelDetectors)
    {
        // A null sequence is treated as an empty one and yields an empty array instead of
        // throwing.
        if (channelDetectors == null)
        {
            return Array.Empty<AnalyticsDetectorSettings>();
        }

        // Each known detector yields its client module plus converted settings; unknown detector
        // types are dropped, so the result can be shorter than the input.
        return channelDetectors
            .Where(x => IsKnownDetectorType(x.Type))
            .Select(x => new AnalyticsDetectorSettings()
            {
                DetectorSettings = ToDetectorSettings(x),
                Module = ToDetectorType(x.Type)
            })
            .ToList();
    }


    /// <summary>
    /// The list overloads map each shape through the single-shape Convert overloads below, chosen
    /// from the method group by element type.
    /// </summary>
    static IReadOnlyList<Polyline> Convert(IReadOnlyList<global::TelreRex.Analytics.SDK.Polyline> polylines)
    {
        return polylines.Select(Convert).ToList();
    }

    static IReadOnlyList<Polygon> Convert(IReadOnlyList<global::TelreRex.Analytics.SDK.Polygon> polygons)
    {
        return polygons.Select(Convert).ToList();
    }

    /// <summary>
    /// Copies the points into a new list, so the client polyline does not hold the server
    /// polyline's point collection.
    /// </summary>
    static Polyline Convert(global::TelreRex.Analytics.SDK.Polyline polyline)
    {
        return new Polyline(new List<System.Drawing.PointF>(polyline.Points));
    }

    /// <summary>
    /// Same copy for polygon vertices.
    /// </summary>
    static Polygon Convert(global::TelreRex.Analytics.SDK.Polygon polygon)
    {
        return new Polygon(new List<System.Drawing.PointF>(polygon.Points));
    }

    /// <summary>
    /// Конвертация общего типа настроек в тип настроек на уровне детектора.
    /// </summary>
    /// <param name="detectorClass">Общие настроки на уровне сервера.</param>
    /// <returns>Настройки на детекторном уровне.</returns>
    static IDetectorSettings ToDetectorSettings(AnalyticsDetectorsSettings detectorClass)
    {
        var kind = detectorClass.Type;

        // Only line- and area-based detectors carry geometry. For each of them, a settings object
        // of the matching server class supplies the shapes; a missing or different settings object
        // gives a default-constructed client settings object, so the detector still receives
        // settings of its own kind.
        switch (kind)
        {
            case AnalyticsDetectorType.CrossLine:
                if (detectorClass.DetectorSettings is CrossLinesDrawSettings crossLineDetectorSettings)
                {
                    return new CrossLineDetectorSettings(Convert(crossLineDetectorSettings.Lines));
                }
                else
                {
                    return new CrossLineDetectorSettings();
                }

            case AnalyticsDetectorType.RcCrossLine:
                if (detectorClass.DetectorSettings is RcCrossLinesDrawSettings rcCrossLineDetectorSettings)
                {
                    return new RcCrossLineDetectorSettings(Convert(rcCrossLineDetectorSettings.Lines));
                }
                else
                {
                    return new RcCrossLineDetectorSettings();
                }

            case AnalyticsDetectorType.Intrusion:
                if (detectorClass.DetectorSettings is IntrusionAreasSettings intrusionDetectorSettings)
                {
                    return new IntrusionDetectorSettings(Convert(intrusionDetectorSettings.Areas));
                }
                else
                {
                    return new IntrusionDetectorSettings();
                }

            case AnalyticsDetectorType.RcIntrusion:
                if (detectorClass.DetectorSettings is RcIntrusionAreasSettings rcIntrusionDetectorSettings)
                {
                    return new RcIntrusionDetectorSettings(Convert(rcIntrusionDetectorSettings.Areas));
                }
                else
                {
                    return new RcIntrusionDetectorSettings();
                }

            // The Speed detector's lines are delivered to clients as WrongDirectionSettings rather
            // than as a type named after speed.
            case AnalyticsDetectorType.Speed:
                if (detectorClass.DetectorSettings is SpeedLinesSettings wrongDirectionDetectorSettings)
                {
                    return new WrongDirectionSettings(Convert(wrongDirectionDetectorSettings.Lines));
                }
                else
                {
                    return new WrongDirectionSettings();
                }

            case AnalyticsDetectorType.RoomControl:
                if (detectorClass.DetectorSettings is RoomControlDetectorAreasSettings roomControlDetectorSettings)
                {
                    return new RoomControlDetectorSettings(Convert(roomControlDetectorSettings.Areas));
                }
                else
                {
                    return new RoomControlDetectorSettings();
                }

            case AnalyticsDetectorType.RoomControl3D:
                if (detectorClass.DetectorSettings is RoomControl3DDetectorAreasSettings roomControl3DDetectorSettings)
                {
                    return new RoomControl3DDetectorSettings(Convert(roomControl3DDetectorSettings.Areas));
                }
                else
                {
                    return new RoomControl3DDetectorSettings();
                }

            case AnalyticsDetectorType.DeviceControl:
                if (detectorClass.DetectorSettings is DeviceControlDetectorAreasSettings deviceControlDetectorSettings)
                {
                    return new DeviceControlDetectorSettings(Convert(deviceControlDetectorSettings.Areas));
                }
                else
                {
                    return new DeviceControlDetectorSettings();
                }

            case AnalyticsDetectorType.ZoneControl:
                if (detectorClass.DetectorSettings is ZoneControlDetectorAreasSettings zoneControlDetectorSettings)
                {
                    return new ZoneControlDetectorSettings(Convert(zoneControlDetectorSettings.Areas));
                }
                else
                {
                    return new ZoneControlDetectorSettings();
                }

            case AnalyticsDetectorType.Activity:
                if (detectorClass.DetectorSettings is ActivityDetectorAreasSettings activityDetectorSettings)
                {
                    return new ActivityDetectorSettings(Convert(activityDetectorSettings.Areas));
                }
                else
                {
                    return new ActivityDetectorSettings();
                }

            case AnalyticsDetectorType.LoiteringDetector:
                if (detectorClass.DetectorSettings is LoiteringDetectorAreasSettings loiteringDetectorSettings)
                {
                    return new LoiteringDetectorSettings(Convert(loiteringDetectorSettings.Areas));
                }
                else
                {
                    return new LoiteringDetectorSettings();
                }

            // Covers known detectors without geometry, such as Motion or Face, and any other
            // detector type not listed above.
            default:
                return new EmptyDetectorSettings();
        }
    }


    /// <summary>
    /// Осуществляет попытку получения типа источника маркера источника на основе информации из источника метаинформации канала.
    /// </summary>
    /// <param name="channel">Информация о канале.</param>
    /// <param name="serverMarker">Маркер сервера-источника.</param>
    /// <returns>Ссылка на источник или null, если источник у канала не задан.</returns>
    public static Marker? GetExternalSource(this ChannelInfo channel, Marker serverMarker)
    {
        // A blank or whitespace-only Source means the channel has no external source, and null is
        // returned without parsing.
        if (string.IsNullOrWhiteSpace(channel.Source))
        {
            return null;
        }

        // The Source text is first parsed as a marker, and a successful parse is returned as is.
        var source = TypeConverters.ConvertMarker(channel.Source);

        if (source != null)
        {
            return source;
        }

        // When Source is set but does not parse into a marker, the result is the camera marker
        // built from the server marker and the channel's index.
        source = Marker.ForCamera(serverMarker, channel.Index);

        return source;
    }


    /// <summary>
    /// Сравнение фильтров по событиям.
    /// </summary>
    class FilterEventSettingsComparer : IEqualityComparer<FilterEventSettings>
    {
        /// <summary>
        /// Equality used by Distinct in GetEventFilterSettings: the same reference, or the same
        /// runtime type with equal EventType and equal scene and object picture flags.
        /// </summary>
        public bool Equals(FilterEventSettings? x, FilterEventSettings? y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (ReferenceEquals(x, null))
            {
                return false;
            }

            if (ReferenceEquals(y, null))
            {
                return false;
            }

            // Settings of different concrete classes are never equal, even when all three compared
            // fields match.
            if (x.GetType() != y.GetType())
            {
                return false;
            }

            return x.EventType == y.EventType && x.IncludeScenePicture == y.IncludeScenePicture &&
                   x.IncludeObjectPicture == y.IncludeObjectPicture;
        }

        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal settings hash alike.
        /// Example: EventType 3, scene true, object false gives ((3*397)^1)*397^0 = 1190*397 =
        /// 472430.
        /// </summary>
        public int GetHashCode(FilterEventSettings obj)
        {
            return (((int)obj.EventType * 397) ^ obj.IncludeScenePicture.GetHashCode()) * 397 ^
                   obj.IncludeObjectPicture.GetHashCode();
        }
    }
}
