using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Преобразует тип жеста с уровня SDK в уровень клиентского программного интерфейса.
/// </summary>
public static class PersonGestureTypesConverter
{
    /// <summary>
    /// All fifteen gestures map one to one to shared instances. Adding a gesture to the SDK enum
    /// without adding it here silently reports it as undefined.
    /// </summary>
    private static readonly Dictionary<PersonGesture, PersonGestureClassType> EnumToObjectMap = new Dictionary<PersonGesture, PersonGestureClassType>
    {
        { PersonGesture.Undefined, new UndefinedClassType() },
        { PersonGesture.HandsUp, new HandsUpClassType() },
        { PersonGesture.LeftHandUp, new LeftHandUpClassType() },
        { PersonGesture.RightHandUp, new RightHandUpClassType() },
        { PersonGesture.HandsSide, new HandsSideClassType() },
        { PersonGesture.LeftHandSide, new LeftHandSideClassType() },
        { PersonGesture.RightHandSide, new RightHandSideClassType() },
        { PersonGesture.HandsBent, new HandsBentClassType() },
        { PersonGesture.LeftHandBent, new LeftHandBentClassType() },
        { PersonGesture.RightHandBent, new RightHandBentClassType() },
        { PersonGesture.LeftAngle, new LeftAngleClassType() },
        { PersonGesture.RightAngle, new RightAngleClassType() },
        { PersonGesture.ProfileHandsForward, new ProfileHandsForwardClassType() },
        { PersonGesture.ProfileLeftHandForward, new ProfileLeftHandForwardClassType() },
        { PersonGesture.ProfileRightHandForward, new ProfileRightHandForwardClassType() }
    };

    /// <summary>
    /// Преобразует тип жеста.
    /// </summary>
    /// <param name="objectTypeEnum">Тип жеста на представлении аналитического сервера с уровня SDK.</param>
    /// <returns>Объект класса, соответствующего типу жеста на представлении аналитического сервера с уровня SDK.</returns>
    public static PersonGestureClassType Convert(PersonGesture objectTypeEnum)
    {
        // TryGetValue leaves objectType null for an unmapped gesture.
        EnumToObjectMap.TryGetValue(objectTypeEnum, out PersonGestureClassType objectType);
        // The fallback creates a new UndefinedClassType, so the result is never null.
        return objectType ?? new UndefinedClassType();
    }

}
