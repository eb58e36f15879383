using System;
using TelreRex.Analytics.SDK;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Сообщение Kafka с событием видеоаналитики (детекции и распознавания).
    /// </summary>
    /// <param name="ServerID">Идентификатор сервера.</param>
    /// <param name="Event">Событие.</param>
    public sealed record KafkaAnalyticsEventMessage (
        string ServerID,
        AnalyticsEvent Event
    ) : KafkaAnalyticsMessage<AnalyticsEvent> (ServerID, Event)
    {
        /// <inheritdoc />
        public override String GetEventKey () => Event.Event;
    }
}
