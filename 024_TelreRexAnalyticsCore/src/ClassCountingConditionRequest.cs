using System;

namespace TelreRex.Analytics.Core;

/// <summary>
/// Только, на изменение состояния детекции Класса(классов)
/// </summary>
/// <param name="ClassType">Класс детекции</param>
/// <param name="Value">Критериальное значения кол-ва</param>
/// <param name="ReactionTime">Период времени отключения/включения детекции</param>
public record ClassCountingConditionRequest(
    ObjectClassType ClassType,
    int Value,
    TimeSpan ReactionTime,
    ChannelsGroup Group,
    bool IsDeleted);
