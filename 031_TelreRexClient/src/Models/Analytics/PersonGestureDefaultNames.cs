/*
 * Maps person gesture class instances, or their types, to localized gesture tooltips. The instance
 * form is an extension method that looks up the instance's runtime type, and any type not listed
 * comes back as its own type name.
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.SDK.Events;
using static TelreRex.Client.Localization.Global;

namespace TelreRex.Client.Models.Analytics;

public static class PersonGestureDefaultNames
{
    /// <summary>
    /// Uses an exact-type match: LeftHandUpClassType yields Tooltip_Gesture_LeftHandUp, while a
    /// class derived from it would yield its own name. A null type throws ArgumentNullException
    /// from TryGetValue.
    /// </summary>
    public static string GetName(Type eventType) => EventNamesDictionary.TryGetValue(eventType, out var result) ? result : eventType.Name;

    public static string GetName(this PersonGestureClassType eventInstance) => GetName(eventInstance.GetType());

    /// <summary>
    /// UndefinedClassType has its own entry, so an undefined gesture still gets localized text
    /// rather than the type-name fallback.
    /// </summary>
    private static readonly IReadOnlyDictionary<Type, string> EventNamesDictionary =
        new Dictionary<Type, string>
        {
            [typeof(UndefinedClassType)] = Language.Tooltip_Gesture_Undefined,
            [typeof(HandsUpClassType)] = Language.Tooltip_Gesture_HandsUp,
            [typeof(LeftHandUpClassType)] = Language.Tooltip_Gesture_LeftHandUp,
            [typeof(RightHandUpClassType)] = Language.Tooltip_Gesture_RightHandUp,
            [typeof(HandsSideClassType)] = Language.Tooltip_Gesture_HandsSide,
            [typeof(LeftHandSideClassType)] = Language.Tooltip_Gesture_LeftHandSide,
            [typeof(RightHandSideClassType)] = Language.Tooltip_Gesture_RightHandSide,
            [typeof(HandsBentClassType)] = Language.Tooltip_Gesture_HandsBent,
            [typeof(LeftHandBentClassType)] = Language.Tooltip_Gesture_LeftHandBent,
            [typeof(RightHandBentClassType)] = Language.Tooltip_Gesture_RightHandBent,
            [typeof(LeftAngleClassType)] = Language.Tooltip_Gesture_LeftAngle,
            [typeof(RightAngleClassType)] = Language.Tooltip_Gesture_RightAngle,
            [typeof(ProfileHandsForwardClassType)] = Language.Tooltip_Gesture_ProfileHandsForward,
            [typeof(ProfileLeftHandForwardClassType)] = Language.Tooltip_Gesture_ProfileLeftHandForward,
            [typeof(ProfileRightHandForwardClassType)] = Language.Tooltip_Gesture_ProfileRightHandForward,
        };
}
