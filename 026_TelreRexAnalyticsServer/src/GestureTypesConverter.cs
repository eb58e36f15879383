using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK.Events;
using ReactionKind = TelreRex.Analytics.SDK.ReactionKind;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Преобразует тип реакции с уровня SDK в уровень клиентского программного интерфейса.
/// </summary>
public static class GestureTypesConverter
{
    /// <summary>
    /// The instances are shared across all calls and must not be mutated. Fire maps to
    /// FireReactionType.
    /// </summary>
    private static readonly Dictionary<ReactionKind, GestureReactionClassType> EnumToObjectMap = new Dictionary<ReactionKind, GestureReactionClassType>
    {
        { ReactionKind.NoReaction, new NoReactionType() },
        { ReactionKind.Note, new NoteReactionType() },
        { ReactionKind.Alarm, new AlarmReactionType() },
        { ReactionKind.Help, new HelpReactionType() },
        { ReactionKind.Medical, new MedicalReactionType() },
        { ReactionKind.SOS, new SOSReactionType() },
        { ReactionKind.Danger, new DangerReactionType() },
        { ReactionKind.Trouble, new TroubleReactionType() },
        { ReactionKind.Fire, new FireReactionType() }
    };

    /// <summary>
    /// Преобразует тип реакции.
    /// </summary>
    /// <param name="objectTypeEnum">Тип реакции на представлении аналитического сервера с уровня SDK.</param>
    /// <returns>Объект класса, соответствующего типу реакции на представлении аналитического сервера с уровня SDK.</returns>
    public static GestureReactionClassType Convert(ReactionKind objectTypeEnum)
    {
        // An unmapped reaction leaves objectType null.
        EnumToObjectMap.TryGetValue(objectTypeEnum, out GestureReactionClassType objectType);
        // Unknown reactions degrade to NoReactionType, so the result is never null.
        return objectType ?? new NoReactionType();
    }

}
