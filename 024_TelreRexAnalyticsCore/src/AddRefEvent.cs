namespace TelreRex.Analytics.Core;

/// <summary>
/// Событие добавления объекта в список.
/// </summary>
public class AddRefEvent : RefEventBase
{
    /// <summary>
    /// Carries no data beyond the base; the type alone marks an addition.
    /// </summary>
    public AddRefEvent(DateTime timestamp, int channelID, Guid eventId)
        : base(timestamp, channelID, eventId)
    {

    }
}
