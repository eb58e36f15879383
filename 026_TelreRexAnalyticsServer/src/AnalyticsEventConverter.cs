/*
 * Converts events received from the analytics SDK into client-level analytics events. Each Convert
 * overload finds a source marker for its event and passes the SDK event, that marker and the
 * server's own marker to AnalyticsTypesBuilder.CreateEvent. Only the ReceivedEvent path then fills
 * in the ID, timestamp, region, object class, confidence and pictures. A received event whose
 * marker resolves to null yields null instead of an event. Whether chainable events take their
 * object ID is decided once, in the constructor, and every later conversion reads that result.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Play;
using AlarmEvent = TelreRex.Analytics.SDK.AlarmEvent;
using AnalyticsEvent = TelreRex.Analytics.SDK.AnalyticsEvent;
using CompoundEvent = TelreRex.Analytics.SDK.CompoundEvent;
using FaceDetectedEvent = TelreRex.Analytics.SDK.FaceDetectedEvent;
using FakeFaceDetectedEvent = TelreRex.Analytics.SDK.FakeFaceDetectedEvent;
using FireDetectedEvent = TelreRex.Analytics.SDK.FireDetectedEvent;
using HumanAppearedEvent = TelreRex.Analytics.SDK.HumanAppearedEvent;
using LicensePlateRecognitionEvent = TelreRex.Analytics.SDK.LicensePlateRecognitionEvent;
using MaxObjectViolatedEvent = TelreRex.Analytics.SDK.MaxObjectViolatedEvent;
using MinObjectViolatedEvent = TelreRex.Analytics.SDK.MinObjectViolatedEvent;
using MotobikeAppearedEvent = TelreRex.Analytics.SDK.MotobikeAppearedEvent;
using NumberEvent = TelreRex.Analytics.SDK.NumberEvent;
using SmokeDetectedEvent = TelreRex.Analytics.SDK.SmokeDetectedEvent;
using VehicleAppearedEvent = TelreRex.Analytics.SDK.VehicleAppearedEvent;
using WagonNumberRecognizedEvent = TelreRex.Analytics.SDK.WagonNumberRecognizedEvent;
using BicycleAppearedEvent = TelreRex.Analytics.SDK.BicycleAppearedEvent;
using BusAppearedEvent = TelreRex.Analytics.SDK.BusAppearedEvent;
using TrainAppearedEvent = TelreRex.Analytics.SDK.TrainAppearedEvent;
using PetAppearedEvent = TelreRex.Analytics.SDK.PetAppearedEvent;
using BirdAppearedEvent = TelreRex.Analytics.SDK.BirdAppearedEvent;
using StockAppearedEvent = TelreRex.Analytics.SDK.StockAppearedEvent;
using AirplaneAppearedEvent = TelreRex.Analytics.SDK.AirplaneAppearedEvent;
using WeaponAppearedEvent = TelreRex.Analytics.SDK.WeaponAppearedEvent;
using ObjectDetectedEvent = TelreRex.Analytics.SDK.ObjectDetectedEvent;
using FaceIdentifiedEvent = TelreRex.Analytics.SDK.FaceIdentifiedEvent;
using FaceNotIdentifiedEvent = TelreRex.Analytics.SDK.FaceNotIdentifiedEvent;
using ClassCountingAlarmEvent = TelreRex.Analytics.SDK.ClassCountingAlarmEvent;
using ServiceEvent = TelreRex.Analytics.SDK.ServiceEvent;
using PassageExceededEvent = TelreRex.Analytics.SDK.PassageExceededEvent;
using ObjectClassType = TelreRex.Client.SDK.Events.ObjectClassType;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Преобразует представление аналитического события с уровня SDK в уровень клиентского программного интерфейса.
/// </summary>
internal class AnalyticsEventConverter
{
    /// <summary>
    /// Типы тревожных событий и соответствующие им классы объектов. Если класс объекта совпадает с типом события,
    /// подставляется класс <see cref="UnclassifiedObjectType"/>. Таким образом, гарантируется однородность фильтрации.
    /// </summary>
    private static readonly IDictionary<Type, Type> SimilarEventObjects = new Dictionary<Type, Type>
    {
        { typeof(TelreRex.Client.SDK.AirplaneAppearedEvent), typeof(AirplaneObjectType) },
        { typeof(TelreRex.Client.SDK.BicycleAppearedEvent), typeof(BicycleObjectType) },
        { typeof(TelreRex.Client.SDK.BirdAppearedEvent), typeof(BirdObjectType) },
        { typeof(TelreRex.Client.SDK.BusAppearedEvent), typeof(BusObjectType) },
        { typeof(TelreRex.Client.SDK.HumanAppearedEvent), typeof(HumanObjectType) },
        { typeof(TelreRex.Client.SDK.MotobikeAppearedEvent), typeof(MotobikeObjectType) },
        { typeof(TelreRex.Client.SDK.PetAppearedEvent), typeof(PetObjectType) },
        { typeof(TelreRex.Client.SDK.StockAppearedEvent), typeof(StockObjectType) },
        { typeof(TelreRex.Client.SDK.TrainAppearedEvent), typeof(TrainObjectType) },
        { typeof(TelreRex.Client.SDK.VehicleAppearedEvent), typeof(VehicleObjectType) },
        { typeof(TelreRex.Client.SDK.WeaponAppearedEvent), typeof(WeaponObjectType) }
    };

    /// <summary>
    /// Rejects a null server with ArgumentNullException before the feature check on the next line
    /// reads it.
    /// </summary>
    public AnalyticsEventConverter(AnalyticsServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
        ChainingEventsIdentified = AnalyticsServerFeatures.ChainingEventsIdentification(Server);
    }

    private AnalyticsServer Server { get; }

    /// <summary>
    /// Fixed for the life of the converter; GetEventID consults it to decide whether chainable
    /// events use their ObjectID as the event ID.
    /// </summary>
    private bool ChainingEventsIdentified { get; }

    /// <summary>
    /// Преобразует событие с уровня SDK в уровень клиентского программного интерфейса.
    /// </summary>
    /// <param name="receivedEvent">События аналитического сервера с уровня SDK.</param>
    /// <returns>События аналитического сервера на клиентском уровне.</returns>
    public TelreRex.Client.SDK.AnalyticsEvent Convert(ReceivedEvent receivedEvent)
    {
        var analyticsEvent = receivedEvent.Ev;
        // A null marker means the event has no channel UUID and no analyzer, or no external
        // source, is found for its channel ID. Such events are dropped and the caller receives
        // null. Class-counting alarms never take this branch, because they get Marker.Empty.
        var marker = GetMarker(analyticsEvent);
        if (marker == null)
        {
            return null;
        }

        // The images are written back onto the received event rather than the new one, because
        // SetPictures below reads them from there; these assignments must stay before that call.
        // Either image may be null when the payload is absent or its media type is neither JPEG
        // nor heatmap. SetPictures then falls back to the received event's existing Scene and
        // Object.
        receivedEvent.StoredImage = ImageHelper.GetImage(Server.Marker, analyticsEvent.ChannelID, analyticsEvent.Timestamp, analyticsEvent.StoredImage);
        receivedEvent.StoredDetailImage = ImageHelper.GetImage(Server.Marker, analyticsEvent.ChannelID, analyticsEvent.Timestamp, analyticsEvent.StoredDetailImage);
        var newEvent = AnalyticsTypesBuilder.CreateEvent(analyticsEvent, marker, Server.Marker);
        newEvent.ID = GetEventID(analyticsEvent);
        newEvent.Timestamp = analyticsEvent.Timestamp;
        newEvent.Region = analyticsEvent.Region;

        // The class is checked against the client event's runtime type because the similarity
        // table is keyed by client-level types. Example: a client HumanAppearedEvent with SDK
        // class Human ends up with UnclassifiedObjectType, while the same event with class Vehicle
        // keeps VehicleObjectType.
        var objectType = ObjectClassTypesConverter.Convert(analyticsEvent.ClassType);
        newEvent.ObjectClassType = RemoveSimilarObjects(newEvent.GetType(), objectType);
        newEvent.ClassConfidence = analyticsEvent.ClassConfidence;
        SetPictures(receivedEvent, newEvent);

        return newEvent;
    }

    /// <summary>
    /// Убирает класс объекта для типов тревожных событий, в которых это указано явно. Позволяет унифицировать фильтрацию.
    /// </summary>
    /// <param name="eventType">Тип тревожного события.</param>
    /// <param name="objectType">Тип объекта.</param>
    private static ObjectClassType RemoveSimilarObjects(Type eventType, ObjectClassType objectType)
    {
        // Event types absent from the table, such as face events, keep whatever class the SDK
        // reported.
        if (!SimilarEventObjects.TryGetValue(eventType, out var similarObjectType))
        {
            return objectType;
        }

        // Compares exact runtime types, so only an instance of precisely the mapped class is
        // replaced, each time with a new UnclassifiedObjectType.
        return similarObjectType != objectType.GetType()
            ? objectType
            : new UnclassifiedObjectType();
    }

    /// <summary>
    /// Преобразует составное событие с уровня SDK в уровень клиентского программного интерфейса.
    /// </summary>
    /// <param name="compoundEvent">Составное событие аналитического сервера с уровня SDK.</param>
    /// <returns>События аналитического сервера на клиентском уровне.</returns>
    public TelreRex.Client.SDK.AnalyticsEvent Convert(CompoundEvent compoundEvent)
    {
        // Compound events get Marker.Empty and none of the ID, class or picture fields that
        // received events get.
        return AnalyticsTypesBuilder.CreateEvent(compoundEvent, Marker.Empty, Server.Marker);
    }

    /// <summary>
    /// Преобразует тревожное событие с уровня SDK в уровень клиентского программного интерфейса.
    /// </summary>
    /// <param name="alarmEvent">Тревожное событие аналитического сервера с уровня SDK.</param>
    /// <returns>События аналитического сервера на клиентском уровне.</returns>
    public TelreRex.Client.SDK.AnalyticsEvent Convert(AlarmEvent alarmEvent)
    {
        var causeEvent = alarmEvent.CauseEvent;
        // The marker comes from the event that caused the alarm. If that lookup yields null, the
        // alarm still converts using Marker.Empty, whereas the received-event path drops the
        // event.
        var marker = GetMarker(causeEvent) ?? Marker.Empty;
        return AnalyticsTypesBuilder.CreateEvent(alarmEvent, marker, Server.Marker);
    }

    /// <summary>
    /// Преобразует сервисное событие с уровня SDK в уровень клиентского программного интерфейса.
    /// </summary>
    /// <param name="sdkEvent">Сервисное событие аналитического сервера с уровня SDK.</param>
    /// <returns>События аналитического сервера на клиентском уровне.</returns>
    public TelreRex.Client.SDK.AnalyticsEvent Convert(ServiceEvent sdkEvent)
    {
        // For a passage-exceeded event whose analyzer is not found, a null marker is passed to the
        // builder as is.
        return AnalyticsTypesBuilder.CreateEvent(sdkEvent, GetMarker(sdkEvent), Server.Marker);
    }

    private Marker GetMarker(AnalyticsEvent srcEvent)
    {
        // Class-counting alarms always get Marker.Empty, whatever their channel fields hold, so
        // Convert never drops them.
        if (UnusedMarker(srcEvent))
        {
            return Marker.Empty;
        }

        // Without a channel UUID, the source comes from the analyzer registered for the numeric
        // channel ID; if no analyzer is found, the result is null.
        if (srcEvent.ChannelUuid == null)
        {
            return Server.GetAnalyzer(srcEvent.ChannelID)?.ExternalSource;
        }

        return srcEvent.ChannelUuid.ConvertMarker();
    }

    private Marker GetMarker(ServiceEvent srcEvent)
    {
        return srcEvent is PassageExceededEvent passageExceededEvent
            ? Server.GetAnalyzer(passageExceededEvent.ChannelID)?.ExternalSource
            : Marker.Empty;
    }

    /// <summary>
    /// Object-image events (plate, wagon number and face events) put the stored image in Scene and
    /// the detail image in Frame. Every other event swaps them, putting the stored image in Frame
    /// and the detail image in Scene. In both cases an image decoded in Convert takes precedence
    /// over the picture already on the received event.
    /// </summary>
    private static void SetPictures(ReceivedEvent srcEvent, TelreRex.Client.SDK.AnalyticsEvent @event)
    {
        if (IsObjectImageEvent(srcEvent.Ev))
        {
            @event.Scene = srcEvent.StoredImage ?? srcEvent.Scene;
            @event.Frame = srcEvent.StoredDetailImage ?? srcEvent.Object;
        }
        else
        {
            @event.Frame = srcEvent.StoredImage ?? srcEvent.Scene;
            @event.Scene = srcEvent.StoredDetailImage ?? srcEvent.Object;
        }
    }

    private static bool UnusedMarker(AnalyticsEvent srcEvent)
    {
        return srcEvent is ClassCountingAlarmEvent;
    }

    private static bool IsObjectImageEvent(AnalyticsEvent srcEvent)
    {
        return srcEvent is LicensePlateRecognitionEvent or WagonNumberRecognizedEvent or FaceIdentifiedEvent or FaceNotIdentifiedEvent or FaceDetectedEvent;
    }

    /// <summary>
    /// Checks run in order and the first match wins, so with chaining enabled a chainable event
    /// uses ObjectID even if a later rule would also match it. Smoke, fire and min/max object
    /// violation events prefer ImageID and fall back to SceneID when it is null. Any other event
    /// keeps its own ID.
    /// </summary>
    private string GetEventID(AnalyticsEvent ev)
    {
        if (ChainingEventsIdentified && IsChainingEvent(ev))
        {
            return ev.ObjectID;
        }

        if (ev is FakeFaceDetectedEvent fake_face)
        {
            return fake_face.ObjectID;
        }

        if (ev is NumberEvent numberEvent)
        {
            return numberEvent.NumberID;
        }

        if (ev is SmokeDetectedEvent smoke_event)
        {
            return smoke_event.ImageID ?? smoke_event.SceneID;
        }

        if (ev is FireDetectedEvent fire_event)
        {
            return fire_event.ImageID ?? fire_event.SceneID;
        }

        if (ev is MaxObjectViolatedEvent maxobj_event)
        {
            return maxobj_event.ImageID ?? maxobj_event.SceneID;
        }

        if (ev is MinObjectViolatedEvent minobj_event)
        {
            return minobj_event.ImageID ?? minobj_event.SceneID;
        }

        return ev.ID;
    }

    /// <summary>
    /// Lists the event types whose ID becomes the tracked object's ID when chaining is enabled:
    /// face detection, the eleven object-appeared events and generic object detection.
    /// </summary>
    private static bool IsChainingEvent(AnalyticsEvent ev)
    {
        return ev is FaceDetectedEvent or HumanAppearedEvent or VehicleAppearedEvent or MotobikeAppearedEvent or BicycleAppearedEvent
            or BusAppearedEvent or TrainAppearedEvent or PetAppearedEvent or BirdAppearedEvent or StockAppearedEvent
            or AirplaneAppearedEvent or WeaponAppearedEvent or ObjectDetectedEvent;
    }
}
