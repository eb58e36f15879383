/*
 * Base for informational events: carries time and channel, plus an Id generated per instance, so
 * equal data still yields distinct events.
 */
namespace TelreRex.Analytics.Core;

/// <summary>
/// Базовый тип информационного события.
/// </summary>
public abstract class InfoEventBase
{
    public DateTime Timestamp { get; }

    public int ChannelID { get; }

    public Guid Id { get; } = Guid.NewGuid();

    protected InfoEventBase(DateTime timestamp, int channelID)
    {
        Timestamp = timestamp;
        ChannelID = channelID;
    }
}
