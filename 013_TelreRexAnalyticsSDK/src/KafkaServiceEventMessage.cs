using System;
using TelreRex.Analytics.SDK;



namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Сообщение Kafka с событием сервиса видеоаналитики.
    /// </summary>
    /// <param name="ServerID">Идентификатор сервера.</param>
    /// <param name="Event">Событие.</param>
    public record KafkaServiceEventMessage (
        string ServerID,
        ServiceEvent Event
    ) : KafkaAnalyticsMessage<ServiceEvent> (ServerID, Event)
    {
        /// <inheritdoc />
        public override String GetEventKey () => "ServiceEvent";
    }
}
