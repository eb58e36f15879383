/*
 * Holds one log event as shown in the events list: the marker of the server it came from, the
 * received LogMessage, and display fields such as user, host, description and timestamp that the
 * code creating it fills in. Accept passes the object to an event visitor.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Данные для отображения события.
    /// </summary>
    public sealed class LogMessageData : NotifyObject, IServerEvent, IEventVisitable
    {
        public LogMessageData(Marker sourceMarker, LogMessage originalMessage)
        {
            // Only the marker is required; originalMessage is stored without a null check.
            Source = sourceMarker ?? throw new ArgumentNullException(nameof(sourceMarker));
            OriginalMessage = originalMessage;
        }

        /// <summary>
        /// Источник сообщения: IP-адрес видеосервера.
        /// </summary>
        public Marker Source { get; }

        public LogMessage OriginalMessage { get; }

        public bool CanInteract { get; set; }

        public string SourceName { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Время возникновения события в локальном времени.
        /// </summary>
        public DateTime Timestamp { get; set; }

        public string Description { get; set; }

        public string Host { get; set; }
        /// <summary>
        /// When set, LogSearchViewModel adds this offset to Timestamp to get the moment to play in
        /// the archive.
        /// </summary>
        public TimeSpan? TimestampShift { get; set; }

        public void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
