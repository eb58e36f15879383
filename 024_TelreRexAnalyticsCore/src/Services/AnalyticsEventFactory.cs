/*
 * Turns a detection DTO into a concrete analytics event. The supplied parser first yields an
 * AggregatedEventDTO. The event type named in its general part is then built through a cached
 * parameterless constructor, and frame and object fields are filled in. Finally, class-specific or
 * number-specific values are copied from the description part. The result wraps the event together
 * with the snapshot path.
 */
using TelreRex.Analytics.Core.Helpers;
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace TelreRex.Analytics.Core.Services;

public class AnalyticsEventFactory : IAnalyticsEventFactory
{
    /// <summary>
    /// Constructors are cached per event type in a concurrent map, so Create can be called from
    /// several threads without extra locking.
    /// </summary>
    private readonly ConcurrentDictionary<Type, ConstructorInfo> _constructors = new();

    public AggregatedEvent? Create<T>(T dominationDto, IMeldarixEventParser<T> parser)
    {
        var aggregated = parser.Parse(dominationDto);

        // A null parse yields no event, and the caller receives null.
        if (aggregated == null)
            return null;

        var analyticsEvent = CreateGeneralEvent(aggregated.GeneralData);
        SetParameters(analyticsEvent,aggregated.DescriptionData);

        return new AggregatedEvent(analyticsEvent, aggregated.DescriptionData.SnapshotPath);
    }

    private void SetParameters(AnalyticsEvent analyticsEvent, DescriptionData descriptionData)
    {
        // Both type checks run independently rather than as else-if, so an event type matching
        // both gets both sets of values.
        if (analyticsEvent is ClassViolatedEvent classViolated)
        {
            classViolated.Value = descriptionData.Count;
            classViolated.ClassType = descriptionData.ClassType;
        }

        if (analyticsEvent is NumberRecognitionEvent numberRecognised)
        {
            numberRecognised.Number = descriptionData.Number;
        }
    }

    private AnalyticsEvent CreateGeneralEvent(GeneralData meldarixEvent)
    {
        // A failing lookup is not cached, because GetOrAdd adds nothing when the factory throws. A
        // type without a public parameterless constructor therefore throws on every call.
        var constructor = _constructors.GetOrAdd(
            meldarixEvent.EventType,
            type => type.GetConstructor(Type.EmptyTypes) ?? throw new InvalidOperationException($"No constructor found for {type}"));

        var analyticsEvent = (AnalyticsEvent)constructor.Invoke(null);

        // Set basic properties
        if (analyticsEvent is FrameEvent frameEvent)
        {
            frameEvent.Region = meldarixEvent.BoundingBox;
            frameEvent.EventTime = meldarixEvent.Timestamp;
        }
        if (analyticsEvent is ObjectRelatedEvent objectEvent)
        {
            // Every call assigns a fresh Guid, so two events built from the same detection do not
            // share an ID.
            objectEvent.ObjectID = Guid.NewGuid();

            if (analyticsEvent is WeaponAppearedEvent)
                objectEvent.ClassType = ObjectClassType.Weapon;
        }

        return analyticsEvent;
    }
}
