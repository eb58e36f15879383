using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

// The event, object, pose and reaction types that this SDK defines, by kind, found in the assembly
// itself so that a new class is known as soon as it is written.

public static class KnownEventTypes
{
    /// <summary>
    /// Every analytics event a server may send.
    /// </summary>
    public static IReadOnlyList<Type> AllAnalyticsEventTypes { get; } = Concrete<AnalyticsEvent>();

    public static IReadOnlyList<Type> ChannelEventTypes { get; } = Concrete<ChannelSystemEvent>();

    public static IReadOnlyList<Type> OrionEventTypes { get; } = Concrete<OrionEvent>();

    public static IReadOnlyList<Type> PinEventTypes { get; } = Concrete<PinEvent>();

    public static IReadOnlyList<Type> AlarmEvents { get; } = Concrete<AlarmEvent>();

    /// <summary>
    /// The events of the code recognition, which its alarms are raised on.
    /// </summary>
    public static IReadOnlyList<Type> CodeRecognizedEvents { get; } = Concrete<CodeRecognitionEvent>();

    public static IReadOnlyList<Type> ClassCountingRelatedEvents { get; } =
        Concrete<ClassCountingAlarmEvent>().Append(typeof(ClassCountingNotifyEvent)).ToList();

    public static IReadOnlyList<Type> LprRelatedEvents { get; } = Concrete<CarNumberEvent>();

    public static IReadOnlyList<Type> ParkingRelatedEvents { get; } = Concrete<ParkingEvent>();

    public static IReadOnlyList<Type> RepeatedPassageRelatedEvents { get; } = [typeof(PassageExceededEvent)];

    public static IReadOnlyList<Type> PersonCheckpointRelatedEvents { get; } =
    [
        typeof(PersonCheckpointEvent), typeof(PersonCheckpointSessionEvent), typeof(StartPersonCheckpointEvent),
        typeof(StopPersonCheckpointEvent), typeof(ModifyPersonCheckpointEvent)
    ];

    /// <summary>
    /// Technical events of a channel, which no list or overlay shows as such.
    /// </summary>
    public static IReadOnlyList<Type> UglyEventTypes { get; } =
    [
        typeof(UnknownAnalyticsEvent), typeof(RealtimeHeatmapEvent), typeof(DepthMapOneFrameEvent),
        typeof(TextIntegrationEvent), typeof(FemtoStatusEvent)
    ];

    /// <summary>
    /// Events that their own widgets follow live (alarms, class counting, checkpoints, parkings,
    /// repeated passages); the event lists find them in the archive.
    /// </summary>
    public static IReadOnlyList<Type> OnlyFromArchiveEventTypes { get; } =
        AlarmEvents.Concat(ClassCountingRelatedEvents).Concat(PersonCheckpointRelatedEvents)
            .Concat(ParkingRelatedEvents).Concat(RepeatedPassageRelatedEvents).Distinct().ToList();

    /// <summary>
    /// The analytics events that the live event lists and overlays show: all but the two groups
    /// above.
    /// </summary>
    public static IReadOnlyList<Type> GoodEventTypes { get; } =
        AllAnalyticsEventTypes.Except(UglyEventTypes).Except(OnlyFromArchiveEventTypes).ToList();

    internal static IReadOnlyList<Type> Concrete<TBase>() =>
        typeof(TBase).Assembly.ExportedTypes
            .Where(type => !type.IsAbstract && typeof(TBase).IsAssignableFrom(type))
            .ToList();
}

public static class KnownObjectTypes
{
    public static IReadOnlyList<Type> AllObjectTypes { get; } = KnownEventTypes.Concrete<ObjectClassType>();

    /// <summary>
    /// The object types but the unclassified one.
    /// </summary>
    public static IReadOnlyList<Type> ClassifiedObjectTypes { get; } =
        AllObjectTypes.Where(type => type != typeof(UnclassifiedObjectType)).ToList();
}

public static class KnownPosesTypes
{
    public static IReadOnlyList<Type> PosesEventsTypes { get; } = KnownEventTypes.Concrete<PoseDetectedClassType>();

    /// <summary>
    /// One instance of each pose.
    /// </summary>
    public static IReadOnlyList<PoseDetectedClassType> PosesEventsClasses { get; } =
        PosesEventsTypes.Select(type => (PoseDetectedClassType)Activator.CreateInstance(type)!).ToList();
}

public static class KnownGestureReactionTypes
{
    public static IReadOnlyList<Type> GestureReactionEventsTypes { get; } = KnownEventTypes.Concrete<GestureReactionClassType>();

    /// <summary>
    /// One instance of each reaction.
    /// </summary>
    public static IReadOnlyList<GestureReactionClassType> GestureReactionEventsClasses { get; } =
        GestureReactionEventsTypes.Select(type => (GestureReactionClassType)Activator.CreateInstance(type)!).ToList();
}
