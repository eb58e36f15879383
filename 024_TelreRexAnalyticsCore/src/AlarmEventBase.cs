namespace TelreRex.Analytics.Core;

/// <summary>
/// Представляет базу событий тревог.
/// </summary>
public abstract class AlarmEventBase : InfoEventBase
{
    /// <summary>
    /// Условие срабатывания тревоги.
    /// </summary>
    public AlarmConditionDescription AlarmCondition { get; }

    /// <summary>
    /// Гипотетическое событие, вызвавшее срабатывание тревоги.
    /// </summary>
    public AnalyticsEvent CauseEvent { get; }

    /// <summary>
    /// Parameter order differs from the base: condition first, channel last. The cause event is
    /// stored as given.
    /// </summary>
    protected AlarmEventBase(AlarmConditionDescription alarmCondition, DateTime timestamp, AnalyticsEvent causeEvent, int channelID)
        : base(timestamp, channelID)
    {
        AlarmCondition = alarmCondition;
        CauseEvent = causeEvent;
    }
}
