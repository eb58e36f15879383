/*
 * Immutable record of an application event carrying a timestamp, marker, message and severity. Its
 * only checks are in the constructor, which rejects a null marker or message, so a built instance
 * always holds both.
 */
using System;

namespace TelreRex.Client.SDK
{
    public sealed class AppEvent
    {
        public AppEvent(DateTime timeStamp, Marker marker, string message, AppEventSeverity severity)
        {
            TimeStamp = timeStamp;
            // The null checks run before any property is read. Timestamp and severity are value
            // types and are stored as given.
            Marker = marker ?? throw new ArgumentNullException(nameof(marker));
            Message = message ?? throw new ArgumentNullException(nameof(message));
            Severity = severity;
        }

        public DateTime TimeStamp { get; }

        public Marker Marker { get; }

        public string Message { get; }

        public AppEventSeverity Severity { get; }
    }
}
