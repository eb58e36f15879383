using System;
using TelreRex.Analytics.SDK;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Сообщение Kafka с событием тревоги видеоаналитики.
    /// </summary>
    /// <param name="ServerID">Идентификатор сервера.</param>
    /// <param name="Event">Событие.</param>
    public record KafkaAlarmEventMessage (
        string ServerID,
        AlarmEvent Event
    ) : KafkaAnalyticsMessage<AlarmEvent> (ServerID, Event)
    {
        /// <inheritdoc />
        public override String GetEventKey () => "AlarmEvent";
    }
}
