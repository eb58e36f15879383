/*
 * Maps the event description types used by view models to localized tooltip text, falling back to
 * the type's own name for any description type not listed.
 */
using System;
using System.Collections.Generic;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models.Analytics;

public static class EventDescriptionTypeNames
{
    /// <summary>
    /// Lookup uses the exact runtime Type, so a subclass of a listed description type gets its
    /// class name back, not the tooltip.
    /// </summary>
    public static string GetName(Type eventType) => EventNamesDictionary.TryGetValue(eventType, out var result) ? result : eventType.Name;

    /// <summary>
    /// The localized strings are read once, when this static initializer runs.
    /// </summary>
    private static readonly IReadOnlyDictionary<Type, string> EventNamesDictionary =
        new Dictionary<Type, string>()
        {
            [typeof(CarNumberEventTypeDescription)] = Language.EventImageTooltip_CarNumberRecognized,
            [typeof(CarGroupEventTypeDescription)] = Language.EventImageTooltip_CarNumberGroup,
            [typeof(CarExcludeGroupsEventTypeDescription)] = Language.EventImageTooltip_CarNumberExcludeGroups,
            [typeof(WagonNumberEventTypeDescription)] = Language.EventImageTooltip_WagonNumberRecognized,
            [typeof(FaceEventTypeDescription)] = Language.EventImageTooltip_FaceIdentified,
            [typeof(PersonExcludeGroupsEventTypeDescription)] = Language.EventImageTooltip_FaceExcludeGroups,
            [typeof(GestureEventTypeDescription)] = Language.EventImageTooltip_GestureReaction,
            [typeof(PoseEventTypeDescription)] = Language.EventImageTooltip_PoseDetector,
        };
}
