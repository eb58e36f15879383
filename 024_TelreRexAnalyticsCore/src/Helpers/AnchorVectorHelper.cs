/*
 * Pulls shift-detected events out of an outgoing event list, hands each non-empty anchor vector to
 * the runtime settings, and removes unclassified shift events from that same list in place. Events
 * of other types are never touched. Counts are logged once before the per-event loop.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Helpers;

public static class AnchorVectorHelper
{
    public static void FilterShiftDetectedEventAndUpdateAnchorVector(
        IRuntimeSettingsUpdater runtimeSettingsUpdater,
        List<AnalyticsEvent> events,
        ILogger? logger = null)
    {
        // The array snapshot is required because the loop below removes items from events, and
        // enumerating a List while removing from it would throw.
        var shiftEvents = events.OfType<ShiftDetectedEvent>().ToArray();
        if (shiftEvents.Length == 0)
            return;

        var withNonEmptyAnchorVector = shiftEvents.Count(shiftEvent => shiftEvent.AnchorVector is { IsEmpty: false });
        // Relies on enum ordering: only classes declared after Unclassified are counted here,
        // while removal below tests for equality with Unclassified.
        var withHumanOrVehicle = shiftEvents.Count(shiftEvent => shiftEvent.ClassType > ObjectClassType.Unclassified);

        logger?.LogInformation(
            "AnchorVectorHelper processing {ShiftEventsCount} shift events. NonEmptyAnchorVectors: {NonEmptyAnchorVectors}. FilteredEvents: {FilteredEvents}.",
            shiftEvents.Length,
            withNonEmptyAnchorVector,
            withHumanOrVehicle);

        foreach (var shiftEvent in shiftEvents)
        {
            var anchorVector = shiftEvent.AnchorVector;
            // The property pattern also rejects a null vector.
            if (anchorVector is { IsEmpty: false })
            {
                logger?.LogInformation(
                    "AnchorVectorHelper updating anchor vector from shift event {EventId}. ClassType: {ClassType}. AnchorLength: {AnchorLength}. AnchorDataLength: {AnchorDataLength}.",
                    shiftEvent.ID,
                    shiftEvent.ClassType,
                    anchorVector.Length,
                    anchorVector.Data?.Length ?? 0);

                // Called once per qualifying event, in list order, so several shift events in one
                // batch produce several updates.
                runtimeSettingsUpdater.UpdateAnchorVectorWithoutNotification(anchorVector);
            }

            // The anchor update and the removal are independent, so an unclassified event still
            // passes on its anchor vector before it is dropped.
            var isUnclassified = shiftEvent.ClassType == ObjectClassType.Unclassified;
            if (isUnclassified)
            {
                logger?.LogInformation(
                    "AnchorVectorHelper removed shift event {EventId} from outgoing events because ClassType is {ClassType}.",
                    shiftEvent.ID,
                    shiftEvent.ClassType);

                events.Remove(shiftEvent);
            }
        }
    }
}
