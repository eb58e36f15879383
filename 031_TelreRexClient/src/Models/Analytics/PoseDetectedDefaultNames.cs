/*
 * Maps the three listed pose class types to localized pose tooltips, falling back to the type
 * name; EventTypeDefaultNames uses it for pose detected events.
 */
using System;
using System.Collections.Generic;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics;

public static class PoseDetectedDefaultNames
{
    public static string GetName(Type eventType) => EventNamesDictionary.TryGetValue(eventType, out var result) ? result : eventType.Name;

    /// <summary>
    /// Looks up the instance's runtime type, so a PoseSquattingDetectedClassType yields
    /// EventImageTooltip_PoseSquatting. A null pose throws on GetType.
    /// </summary>
    public static string GetName(this PoseDetectedClassType eventInstance) => GetName(eventInstance.GetType());

    private static readonly IReadOnlyDictionary<Type, string> EventNamesDictionary =
         new Dictionary<Type, string>
         {
             [typeof(PoseStandingDetectedClassType)] = Language.EventImageTooltip_PoseStanding,
             [typeof(PoseSquattingDetectedClassType)] = Language.EventImageTooltip_PoseSquatting,
             [typeof(PoseLyingDetectedClassType)] = Language.EventImageTooltip_PoseLying,
         };
}
