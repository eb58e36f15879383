/*
 * Maps gesture reaction class instances to localized tooltip text by their runtime type, returning
 * the type name for any reaction class not listed. EventTypeDefaultNames uses it to name gesture
 * reaction events by their reaction.
 */
using System;
using System.Collections.Generic;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.Models.Analytics;

public static class GestureReactionDefaultNames
{
    public static string GetName(Type eventType) => EventNamesDictionary.TryGetValue(eventType, out var result) ? result : eventType.Name;

    /// <summary>
    /// A reaction instance binds to this extension overload rather than the Type one, and a null
    /// instance throws on GetType.
    /// </summary>
    public static string GetName(this GestureReactionClassType eventInstance) => GetName(eventInstance.GetType());

    /// <summary>
    /// NoReactionType shares the generic gesture-reaction text used for the event as a whole.
    /// </summary>
    private static readonly IReadOnlyDictionary<Type, string> EventNamesDictionary =
        new Dictionary<Type, string>
        {
            [typeof(NoReactionType)] = Language.EventImageTooltip_GestureReaction,
            [typeof(NoteReactionType)] = Language.EventImageTooltip_GestureNote,
            [typeof(AlarmReactionType)] = Language.EventImageTooltip_GestureAlarm,
            [typeof(HelpReactionType)] = Language.EventImageTooltip_GestureHelp,
            [typeof(MedicalReactionType)] = Language.EventImageTooltip_GestureMedical,
            [typeof(DangerReactionType)] = Language.EventImageTooltip_GestureDanger,
            [typeof(TroubleReactionType)] = Language.EventImageTooltip_GestureTrouble,
            [typeof(SOSReactionType)] = Language.EventImageTooltip_GestureSOS,
            [typeof(FireReactionType)] = Language.EventImageTooltip_GestureFire,
        };
}
