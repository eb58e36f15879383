/*
 * Declares the concrete analytics event-type markers that the video panel can filter on. Each one
 * binds VideoPanelAnalyticsEventType to a single SDK analytics event class, so the inherited
 * Matches accepts only events of exactly that class. Most markers add nothing beyond that binding.
 * The wagon-number and car-number markers carry an optional number filter that narrows Matches,
 * and the car one also accepts '*' and '?' wildcards. The gesture marker holds a reaction object
 * but persists only its name, converting it in serialization callbacks and restoring the matching
 * known reaction instance after load.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using TelreRex.Client.Localization;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon.Helpers;

namespace TelreRex.VideoPanel.VideoPanelEvents
{
    /// <summary>
    /// Empty markers like this one rely entirely on the base: EventType is the generic argument,
    /// Name comes from EventTypeDefaultNames, and Matches is an exact runtime-type check.
    /// </summary>
    [DataContract(Namespace = "")]
    internal class VideoPanelUnknownAnalyticsEventType : VideoPanelAnalyticsEventType<UnknownAnalyticsEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLineCrossedInEventType : VideoPanelAnalyticsEventType<LineCrossedInEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLineCrossedOutEventType : VideoPanelAnalyticsEventType<LineCrossedOutEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelIntrusionEnteredEventType : VideoPanelAnalyticsEventType<IntrusionEnteredEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelIntrusionExitedEventType : VideoPanelAnalyticsEventType<IntrusionExitedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelObjectLeftEventType : VideoPanelAnalyticsEventType<ObjectLeftEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelObjectRemovedEventType : VideoPanelAnalyticsEventType<ObjectRemovedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelFaceDetectedEventType : VideoPanelAnalyticsEventType<FaceDetectedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelCounterInEventType : VideoPanelAnalyticsEventType<CounterInEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelCounterOutEventType : VideoPanelAnalyticsEventType<CounterOutEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelSceneChangedEventType : VideoPanelAnalyticsEventType<SceneChangedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelDefocusedEventType : VideoPanelAnalyticsEventType<DefocusedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelFlashedEventType : VideoPanelAnalyticsEventType<FlashedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelDarkenedEventType : VideoPanelAnalyticsEventType<DarkenedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelFireDetectedEventType : VideoPanelAnalyticsEventType<FireDetectedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelFaceHiddenDetectedEventType : VideoPanelAnalyticsEventType<FaceHiddenDetectedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelSmokeDetectedEventType : VideoPanelAnalyticsEventType<SmokeDetectedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLoudSoundEventType : VideoPanelAnalyticsEventType<LoudSoundEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLoiteringEventType : VideoPanelAnalyticsEventType<LoiteringEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLowSpeedDetectedEventType : VideoPanelAnalyticsEventType<LowSpeedDetectedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelHighSpeedDetectedEventType : VideoPanelAnalyticsEventType<HighSpeedDetectedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelWrongDirectionDetectedEventType : VideoPanelAnalyticsEventType<WrongDirectionDetectedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLossOfVideoDetectedEventType : VideoPanelAnalyticsEventType<LossOfVideoEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLightsOffEventType : VideoPanelAnalyticsEventType<LightsOffEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelLightsOnEventType : VideoPanelAnalyticsEventType<LightsOnEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelInactiveAreaEventType : VideoPanelAnalyticsEventType<InactiveAreaEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelActiveAreaEventType : VideoPanelAnalyticsEventType<ActiveAreaEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelHumanAppearedEventType : VideoPanelAnalyticsEventType<HumanAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelVehicleAppearedEventType : VideoPanelAnalyticsEventType<VehicleAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelMotobikeAppearedEventType : VideoPanelAnalyticsEventType<MotobikeAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelBicycleAppearedEventType : VideoPanelAnalyticsEventType<BicycleAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelBusAppearedEventType : VideoPanelAnalyticsEventType<BusAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelTrainAppearedEventType : VideoPanelAnalyticsEventType<TrainAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelPetAppearedEventType : VideoPanelAnalyticsEventType<PetAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelBirdAppearedEventType : VideoPanelAnalyticsEventType<BirdAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelStockAppearedEventType : VideoPanelAnalyticsEventType<StockAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelAirplaneAppearedEventType : VideoPanelAnalyticsEventType<AirplaneAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelWeaponAppearedEventType : VideoPanelAnalyticsEventType<WeaponAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelObjectAppearedEventType : VideoPanelAnalyticsEventType<ObjectAppearedEvent> { }

    [DataContract(Namespace = "")]
    internal class VideoPanelAlarmEventType : VideoPanelAnalyticsEventType<CodeAlarmEvent> { }

    /// <summary>
    /// Wagon-number marker whose optional Number narrows Matches to one wagon number.
    /// </summary>
    [DataContract(Namespace = "")]
    internal class VideoPanelWagonNumberRecognizedEventType : VideoPanelAnalyticsEventType<WagonNumberRecognizedEvent>
    {
        /// <summary>
        /// Backing store for Number; it is serialized through the Number property's DataMember, not
        /// directly.
        /// </summary>
        private string _number;

        /// <inheritdoc />
        public override string Name => Global.Language.EventImageTooltip_WagonNumberRecognized;

        /// <summary>
        /// Номер вагона. Если администратор задал номер, будем сравнивать по нему
        /// В противном случае это событие вернёт True
        /// </summary>
        [DataMember(Name = nameof(Number))]
        public string Number
        {
            get => _number;
            // Writes go through SetProperty inherited from NotifyObject.
            set => SetProperty(ref _number, value);
        }

        /// <inheritdoc />
        public override bool Matches(MarkerEvent markerEvent)
        {
            // A null markerEvent or an event of any other class is rejected here; unlike the base
            // exact-type check, a subclass of WagonNumberRecognizedEvent would pass this pattern
            // match.
            if (markerEvent is not WagonNumberRecognizedEvent wagonNumberRecognizedEvent)
            {
                return false;
            }

            // Указан пустой номер - не нужно сравнивать
            if (string.IsNullOrEmpty(Number))
            {
                // An unset or empty filter accepts every wagon-number event, whatever number it
                // carries or lacks.
                return true;
            }

            // Зафиксированное событие не содержит номера
            if (string.IsNullOrEmpty(wagonNumberRecognizedEvent.Number))
            {
                // With a filter set, an event without a number never matches. Otherwise the
                // comparison below is ordinal ignoring case: filter "ab123" matches event number
                // "AB123" but not "AB1234".
                return false;
            }

            // Зафиксированное событие содержит номер
            return string.Equals(Number, wagonNumberRecognizedEvent.Number, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Unrecognized-number markers have no filter and match only by event type.
    /// </summary>
    [DataContract(Namespace = "")]
    internal class VideoPanelWagonNumberUnrecognizedEventType : VideoPanelAnalyticsEventType<WagonNumberUnrecognizedEvent> { }

    /// <summary>
    /// Car-number marker with an optional number filter that, unlike the wagon marker, understands
    /// '*' and '?' wildcards.
    /// </summary>
    [DataContract(Namespace = "")]
    internal class VideoPanelCarNumberRecognizedEventType : VideoPanelAnalyticsEventType<CarNumberRecognizedEvent>
    {
        /// <summary>
        /// Backing store for Number; it is persisted under the property's DataMember name.
        /// </summary>
        private string _number;

        /// <inheritdoc />
        public override string Name => Global.Language.EventImageTooltip_CarNumberRecognized;

        /// <summary>
        /// Номер автомобиля. Если администратор задал номер, будем сравнивать по нему
        /// В противном случае это событие вернёт True
        /// </summary>
        [DataMember(Name = nameof(Number))]
        public string Number
        {
            get => _number;
            // Stored through SetProperty, like the wagon filter.
            set => SetProperty(ref _number, value);
        }

        /// <inheritdoc />
        public override bool Matches(MarkerEvent markerEvent)
        {
            // Same type gate as the wagon marker: null or foreign events give false.
            if (markerEvent is not CarNumberRecognizedEvent carNumberRecognizedEvent)
            {
                return false;
            }

            // Указан пустой номер - не нужно сравнивать
            if (string.IsNullOrEmpty(Number))
            {
                // An empty filter means any car-number event matches.
                return true;
            }

            // Зафиксированное событие не содержит номера
            if (string.IsNullOrEmpty(carNumberRecognizedEvent.Number))
            {
                // This check must come before the wildcard branch, since Regex.IsMatch throws
                // ArgumentNullException on a null input string.
                return false;
            }

            // Если в номере есть спец. символы
            if (Number.Contains("*") || Number.Contains("?"))
            {
                // Any '*' or '?' in the filter switches to a case-insensitive regex match, using
                // the pattern that RegExHelper.WildCardToRegular builds from the filter. Without
                // them the whole filter is compared ignoring case, so "A123BC" matches "a123bc".
                return Regex.IsMatch(carNumberRecognizedEvent.Number, RegExHelper.WildCardToRegular(Number), RegexOptions.IgnoreCase);
            }

            // Зафиксированное событие содержит номер
            return string.Equals(Number, carNumberRecognizedEvent.Number, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// This and the following markers up to the gesture one carry no filter and use the base
    /// exact-type Matches.
    /// </summary>
    [DataContract(Namespace = "")]
    internal class VideoPanelCarNumberUnrecognizedEventType : VideoPanelAnalyticsEventType<CarNumberUnrecognizedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelCarNumberDetectedEventType : VideoPanelAnalyticsEventType<CarDetectedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelNoFaceMaskDetectedEventType : VideoPanelAnalyticsEventType<NoFaceMaskEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelNoHardhatDetectedEventType : VideoPanelAnalyticsEventType<NoHardhatEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelNoTopCoverallsDetectedEventType : VideoPanelAnalyticsEventType<NoTopCoverallsEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelNoBottomCoverallsDetectedEventType : VideoPanelAnalyticsEventType<NoBottomCoverallsEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelPassageExceededEventType : VideoPanelAnalyticsEventType<PassageExceededEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelTemperatureDetectedEventType : VideoPanelAnalyticsEventType<TemperatureDetectedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelFeverDetectedEventType : VideoPanelAnalyticsEventType<FeverDetectedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelHumanInDangerEventType : VideoPanelAnalyticsEventType<HumanInDangerEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMinObjectViolatedEventType : VideoPanelAnalyticsEventType<MinObjectViolatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMaxObjectViolatedEventType : VideoPanelAnalyticsEventType<MaxObjectViolatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelDeviceActivatedEventType : VideoPanelAnalyticsEventType<DeviceActivatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelDeviceInactivatedEventType : VideoPanelAnalyticsEventType<DeviceInactivatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelObstacleAppearedEventType : VideoPanelAnalyticsEventType<ObstacleAppearedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelObstacleDisappearedEventType : VideoPanelAnalyticsEventType<ObstacleDisappearedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelFakeFaceDetectedEventType : VideoPanelAnalyticsEventType<FakeFaceDetectedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelSmokingDetectedEventType : VideoPanelAnalyticsEventType<SmokingDetectedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMaxVolumeViolatedEventType : VideoPanelAnalyticsEventType<MaxVolumeViolatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMinVolumeViolatedEventType : VideoPanelAnalyticsEventType<MinVolumeViolatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMaxAreaViolatedEventType : VideoPanelAnalyticsEventType<MaxAreaViolatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMinAreaViolatedEventType : VideoPanelAnalyticsEventType<MinAreaViolatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMaxHeightViolatedEventType : VideoPanelAnalyticsEventType<MaxHeightViolatedEvent>
    {
    }

    [DataContract(Namespace = "")]
    internal class VideoPanelMinHeightViolatedEventType : VideoPanelAnalyticsEventType<MinHeightViolatedEvent>
    {
    }

    /// <summary>
    /// Matches gesture-reaction events whose reaction is of the same class as the configured
    /// Reaction; the reaction is persisted only as a name.
    /// </summary>
    [DataContract(Namespace = "")]
    internal class VideoPanelGestureReactionEventType : VideoPanelAnalyticsEventType<GestureReactionEvent>
    {
        /// <summary>
        /// The only persisted state of this marker: the reaction's object name, filled just before
        /// serialization and read back after deserialization.
        /// </summary>
        [DataMember(Name = "Reaction")] private string _reactionName;
        /// <summary>
        /// Live reaction object, taken from KnownGestureReactionTypes.GestureReactionEventsClasses
        /// and excluded from the data contract.
        /// </summary>
        private GestureReactionClassType _reaction;

        /// <summary>
        /// Значение
        /// </summary>
        [IgnoreDataMember]
        public GestureReactionClassType Reaction
        {
            get => _reaction;
            set => SetProperty(ref _reaction, value);
        }

        /// <summary>
        /// Создаёт новый экземпляр класса
        /// </summary>
        public VideoPanelGestureReactionEventType()
        {
            // Реакция по умолчанию
            Reaction = KnownGestureReactionTypes.GestureReactionEventsClasses.First(x => x.GetType() == typeof(NoteReactionType));
        }

        /// <inheritdoc />
        public override bool Matches(MarkerEvent markerEvent)
        {
            // Null or non-gesture events never match.
            if (markerEvent is not GestureReactionEvent gestureReactionEvent)
            {
                return false;
            }

            // A NoReactionType filter matches nothing, not even an event whose reaction is also
            // NoReactionType. Any other filter matches when both reactions have the same runtime
            // class, whichever instances they are.
            if (Reaction is NoReactionType)
            {
                return false;
            }

            // Типы событий должны быть одинаковыми
            return Reaction.GetType() == gestureReactionEvent.Reaction.GetType();
        }

        /// <summary>
        /// Runs before each serialization, so the stored name follows the current Reaction.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Turns the reaction's class into its name via GestureReactionTypesConverter so the
            // contract holds a string; Reaction must be non-null here, or GetType throws.
            _reactionName = GestureReactionTypesConverter.ToObjectName(Reaction.GetType());
        }

        /// <summary>
        /// DataContractSerializer builds the object without running the constructor, so the default
        /// NoteReactionType is not applied and Reaction is set only here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Resolves the stored name back to a reaction class, reversing the ToObjectName step
            // done in OnSerializing.
            var reactionType = GestureReactionTypesConverter.ToObjectType(_reactionName);
            // First throws InvalidOperationException if no known reaction has the resolved type,
            // so a stored name that maps to no listed class makes the load fail; otherwise
            // Reaction becomes the element found in the list.
            Reaction = KnownGestureReactionTypes.GestureReactionEventsClasses.First(x => x.GetType() == reactionType);
        }
    }
}
