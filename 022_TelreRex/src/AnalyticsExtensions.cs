using JetBrains.Annotations;
using TelreRex.IPCamsDesc;
using TelreRex.Messaging;
using System;
using System.Net.Sockets;

namespace TelreRex {
    /// <summary>
    /// Both methods only build a RaiseChannelAnalyticsAlarmCommand and send it. The first places
    /// the event by key-frame index, the second by time.
    /// </summary>
    public static class AnalyticsExtensions
    {
        /// <summary>
        /// Submits an analytics event to the specified TelreRexServer instance.
        /// </summary>
        /// <param name="server">The TelreRexServer instance to which the analytics event will be sent.</param>
        /// <param name="channelID">The ID of the channel on which the event occurred.</param>
        /// <param name="eventType">The type of analytics event to be submitted.</param>
        /// <param name="keyFrameIdx">The index of the keyframe at which the event occurred.</param>
        /// <param name="comment">Additional comment or information about the event.</param>
        [PublicAPI]
        public static void SendAnalyticsEvent(
           [NotNull] TelreRexServer server, int channelID, AnalyticsEventType eventType, uint keyFrameIdx, string comment)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));
            // IsStart is always true, so these methods only ever report the start of an alarm and
            // never its end.
            var command = new RaiseChannelAnalyticsAlarmCommand(channelID)
            {
                EventID = eventType,
                IsStart = true,
                Comment = comment,
                KeyFrameIndex = keyFrameIdx
            };
            server.SendRequest(command);
        }

        /// <summary>
        /// Submits an analytics event to the specified TelreRexServer instance.
        /// </summary>
        /// <param name="server">The TelreRexServer instance to which the analytics event will be sent.</param>
        /// <param name="channelID">The ID of the channel on which the event occurred.</param>
        /// <param name="eventType">The type of analytics event to be submitted.</param>
        /// <param name="timestamp">The moment in time at which the event occurred.</param>
        /// <param name="comment">Additional comment or information about the event.</param>
        [PublicAPI]
        public static void SendAnalyticsEventSubstream(
           [NotNull] TelreRexServer server, int channelID, AnalyticsEventType eventType, DateTime timestamp,  string comment)
        {
            if (server is null)
                throw new ArgumentNullException(nameof(server));
            // Unlike SendAnalyticsEvent, this one leaves KeyFrameIndex unset and fills Timestamp.
            var command = new RaiseChannelAnalyticsAlarmCommand(channelID)
            {
                EventID = eventType,
                IsStart = true,
                Comment = comment,
                Timestamp = timestamp - server.TimeOffset
            };
            server.SendRequest(command);
        }
    }
}
