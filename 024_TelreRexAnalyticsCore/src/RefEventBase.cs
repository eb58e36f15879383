namespace TelreRex.Analytics.Core;

/// <summary>
/// Базовый тип события добавления/удаления объекта в список.
/// </summary>
public abstract class RefEventBase : InfoEventBase
{
    /// <summary>
    /// Идентификатор объекта.
    /// </summary>
    public Guid EventId { get; }

    /// <summary>
    /// Инициализирует экземпляр типа <see cref="RefEventBase"/>.
    /// </summary>
    /// <param name="timestamp">Дата и время события.</param>
    /// <param name="channelID">Идентификатор канала аналитики, получивший событие.</param>
    /// <param name="eventId">Типовой идентификатор события.</param>
    protected RefEventBase(DateTime timestamp, int channelID, Guid eventId)
        : base (timestamp, channelID)
    {
        // EventId names the referenced object and is separate from the Id every event gets anew.
        EventId = eventId;
    }
}

/// <summary>
/// Событие удаления объекта из списка.
/// </summary>
public class RemoveRefEvent : RefEventBase
{
    /// <summary>
    /// Carries no data beyond the base; the type alone marks a removal.
    /// </summary>
    public RemoveRefEvent(DateTime timestamp, int channelID, Guid eventId)
        : base (timestamp, channelID, eventId)
    {

    }
}
