using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Преобразует тип позы с уровня SDK в уровень клиентского программного интерфейса.
/// </summary>
public static class PoseTypesConverter
{
    /// <summary>
    /// One shared instance per pose is returned on every call; callers must not change it.
    /// </summary>
    private static readonly Dictionary<PersonPose, PoseDetectedClassType> EnumToObjectMap = new Dictionary<PersonPose, PoseDetectedClassType>
    {
        { PersonPose.Undefined, new PoseUndefinedDetectedClassType() },
        { PersonPose.Standing, new PoseStandingDetectedClassType() },
        { PersonPose.Squatting, new PoseSquattingDetectedClassType() },
        { PersonPose.Lying, new PoseLyingDetectedClassType() }
    };

    /// <summary>
    /// Преобразует тип позы.
    /// </summary>
    /// <param name="objectTypeEnum">Тип позы на представлении аналитического сервера с уровня SDK.</param>
    /// <returns>Объект класса, соответствующего типу позы на представлении аналитического сервера с уровня SDK.</returns>
    public static PoseDetectedClassType Convert(PersonPose objectTypeEnum)
    {
        // An unmapped pose leaves objectType null.
        EnumToObjectMap.TryGetValue(objectTypeEnum, out PoseDetectedClassType objectType);
        // Unknown poses are reported as undefined, not rejected.
        return objectType ?? new PoseUndefinedDetectedClassType();
    }

}
